/*
 * Empty plot where a building can be placed. Start picks the owner from the side of the map,
 * initialises the plot and, on the owning client, installs a listener that opens the build window
 * when the plot is released on. The generic inputListener from the base class is detached so only
 * the plot listener reacts. A request to enter DESTROYING completes destruction at once.
 */
using System;
using UnityEngine;

public class BuildingPlot : Building
{
    /// <summary>
    /// Listener tied to one plot object, so releases on other objects are ignored.
    /// </summary>
    protected class PlotInputListener : InputHandlers.InputListener
    {
        private GameObject plotObject;

        public PlotInputListener(GameObject _plotObject)
        {
            this.plotObject = _plotObject;
        }

        public override void ReleaseProperHandler(object sender, InputHandlers.InputData data)
        {
            // Taps are ignored entirely while the game is paused.
            if (ControllerBattlefield.Instance.bPauseGame)
            {
                return;
            }
            if (data.selectedObject == this.plotObject && this.TutorialAllowBuildWindow())
            {
                ControllerBattlefield.Instance.OpenBuildWindow(this.plotObject);
            }
        }

        /// <summary>
        /// Outside the listed tutorials this always allows the window; inside them it allows it
        /// only at certain basic-building stages.
        /// </summary>
        private bool TutorialAllowBuildWindow()
        {
            if (TutorialManager.S_Instance().AreAnyTutorialsOfTypeActive(new TutorialManager.TutorialType[]
            {
                TutorialManager.TutorialType.TT_GENERAL_BASIC_BUILDING,
                TutorialManager.TutorialType.TT_GENERAL_DECK_AND_SPEED,
                TutorialManager.TutorialType.TT_DA_GRENADE,
                TutorialManager.TutorialType.TT_IG_AEGIS,
                TutorialManager.TutorialType.TT_IG_EMPEROR,
                TutorialManager.TutorialType.TT_DA_RESOLVE_BIKE,
                TutorialManager.TutorialType.TT_GENERAL_RETIRE_AND_DELETE,
                TutorialManager.TutorialType.TT_ORK_GRETCHIN,
                TutorialManager.TutorialType.TT_ORK_FRAZZLE,
                TutorialManager.TutorialType.TT_ORK_COMBINE,
                TutorialManager.TutorialType.TT_ORK_GRENADE
            }))
            {
                TutorialManager.BasicBuildingStages[] tutorialStages = TutorialManager.S_Instance().GetTutorialStages<TutorialManager.BasicBuildingStages>();
                // True when the current stages contain at least one of BUILD_PROMPT, EASY_BATTLE
                // or CAPTURE_THREE_LANES; with none of the three present the window stays closed.
                return !(Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_BUILD_PROMPT) == -1 && Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_EASY_BATTLE) == -1 && Radical.IndexOf<TutorialManager.BasicBuildingStages>(tutorialStages, TutorialManager.BasicBuildingStages.BBS_CAPTURE_THREE_LANES) == -1);
            }
            return true;
        }

        public override void DragHandler(object sender, InputHandlers.InputData data)
        {
            if (data.selectedObject == this.plotObject)
            {
            }
        }

        public override void DragLayerHandler(object sender, InputHandlers.InputData data)
        {
        }
    }
    protected BuildingPlot.PlotInputListener plotInputListener;

    protected override void Start()
    {
        // The owner must be set first because Initialise receives this.player.
        this.SetupPlayer();
        this.Initialise(base.name, this.lane, this.player);
        base.Start();
        if (base.renderer != null)
        {
            base.renderer.enabled = true;
        }
        if (base.IsLocallyOwned())
        {
            this.plotInputListener = new BuildingPlot.PlotInputListener(base.transform.gameObject);
        }
        // Detached so the base class's listener does not handle taps that the plot listener
        // handles.
        if (this.inputListener != null)
        {
            this.inputListener.Detach();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (this.plotInputListener != null)
        {
            this.plotInputListener.Detach();
        }
    }

    protected override void RequestChangeStateInternal(Building.BuildingState newState)
    {
        base.RequestChangeStateInternal(newState);
        if (newState == Building.BuildingState.DESTROYING)
        {
            // Plots run no destruction sequence; destruction completes in the same call as the
            // state change.
            base.DestructionComplete();
        }
    }

    private void SetupPlayer()
    {
        // Negative x gives player1; x of 0 or more, including exactly 0, gives player2.
        if (base.transform.position.x < 0f)
        {
            this.player = ControllerBattlefield.Instance.player1;
        }
        else
        {
            this.player = ControllerBattlefield.Instance.player2;
        }
    }
}
