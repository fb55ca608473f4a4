/*
 * Shows a card-producing building's price, build time and build progress every frame, and passes
 * queue and clear-queue button presses on to that building. Activate must run before Update,
 * because Update reads the stored building without a null check. Subclasses supply UpdateQueue,
 * which runs after each queue change. They may also override OnTutorialUpdate, which runs only
 * while certain tutorials are active. Tutorial stages decide whether queuing is allowed and
 * whether the close-button highlight is shown.
 */
using UnityEngine;

public abstract class CardsPanel : MonoBehaviour
{
	protected BuildingCardGenerator	m_building;
	public	UILabel	labelCost		= null;
	public	UILabel	labelTime		= null;
	public	UISlider				progressBar;
    public GameObject m_tutorialCostHighlight = null;
    public GameObject m_tutorialCloseHighlight = null;
    public virtual void Activate(BuildingCardGenerator _building)
	{
		m_building = _building;
	}

    private void Start()
    {
    }
    
    
	protected virtual void Update()
	{

        if (labelCost != null)
        {
            // These three building types show the bare number; every other type gets the localized
            // price word in front of it.
            if (m_building.type != Building.BuildingType.IG_BASTION && m_building.type != Building.BuildingType.IG_BUNKER && m_building.type != Building.BuildingType.IG_VALKYRIE)
            {
                labelCost.text = StringDB.Get("S_PRICE") + " " + m_building.GetCurrentCardPrice();
            }
            else
            {
                labelCost.text = "" + m_building.GetCurrentCardPrice();
            }
        }
        if (labelTime != null)
        {
            labelTime.text = StringDB.Get("S_TIME") + " " + (int)m_building.buildTime;
        }
        // Progress is current build time over total build time, clamped to the range 0 to 1; for
        // example, 3 of 12 seconds gives 0.25.
        progressBar.sliderValue = Mathf.Clamp01(m_building.currentBuildTime / m_building.buildTime);

        TutorialUpdate();
	}



    /// <summary>
    /// While a grenade, aegis or emperor tutorial is active, queuing is allowed only once the
    /// stages include the easy-battle or capture-three-lanes stage. When none of those tutorials is
    /// active, queuing is always allowed.
    /// </summary>
    private bool TutorialAllowQueue()
    {

        if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]
        {
            TutorialManager.TutorialType.TT_DA_GRENADE, 
            TutorialManager.TutorialType.TT_ORK_GRENADE,
            TutorialManager.TutorialType.TT_IG_AEGIS,
            TutorialManager.TutorialType.TT_IG_EMPEROR,
        }))
        {
            TutorialManager.BasicBuildingStages[] allStages  = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
                    
                    
            if (allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) != -1 ||
                allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) != -1)
            {
                return true;
            }
           else
            {
                return false;
            }
    
        }
        else
        {
            return true;
        }
    }

    public void OnQueueCard()
	{
        // A tap that the tutorial refuses is dropped without feedback, so nothing is queued and
        // the queue display is not redrawn.
        if (TutorialAllowQueue())
        {
            if (m_building)
            {
                m_building.QueueCard();
                UpdateQueue();
            }
        }
	}



	public void OnClearQueue()
	{
		if (m_building)
		{
			m_building.ClearQueue();
			UpdateQueue();
		}
	}




	protected abstract void UpdateQueue();




    protected void ShowTutorialCostHighlight( bool bShow )
    {
        if (m_tutorialCostHighlight != null)
        {
            NGUITools.SetActive( m_tutorialCostHighlight, bShow );
        }
    }



    protected virtual void OnTutorialUpdate()
    {
    }

    /// <summary>
    /// Called from Update every frame. While any listed tutorial is active, the tactics-close stage
    /// shows the close highlight and hides the cost highlight; without that stage, the close
    /// highlight is hidden. The activeSelf checks stop SetActive from being repeated each frame.
    /// m_tutorialCloseHighlight is read here without a null check, so it must be assigned for these
    /// tutorials.
    /// </summary>
    protected void TutorialUpdate()
    {
         if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive( new TutorialManager.TutorialType[]
        {
            TutorialManager.TutorialType.TT_DA_GRENADE, 
            TutorialManager.TutorialType.TT_IG_AEGIS,
            TutorialManager.TutorialType.TT_IG_EMPEROR,
            TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
            TutorialManager.TutorialType.TT_ORK_GRETCHIN,
            TutorialManager.TutorialType.TT_ORK_FRAZZLE,
            TutorialManager.TutorialType.TT_ORK_COMBINE,
            TutorialManager.TutorialType.TT_ORK_GRENADE,
        }))
        {
            TutorialManager.BasicBuildingStages[] allStages  = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();

            if (allStages.IndexOf(TutorialManager.BasicBuildingStages.BBS_HIGHLIGHT_TACTICS_CLOSE) != -1)
            {
                if (m_tutorialCloseHighlight.activeSelf == false)
                {
                    ShowTutorialCostHighlight(false);
                    NGUITools.SetActive(m_tutorialCloseHighlight, true );   
                }
            }
            else if (m_tutorialCloseHighlight.activeSelf == true)
            {
                NGUITools.SetActive(m_tutorialCloseHighlight, false );   
            }

            OnTutorialUpdate();
        }



    }



}
