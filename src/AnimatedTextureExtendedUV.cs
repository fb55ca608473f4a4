using UnityEngine;

/// <summary>
/// Plays a sprite sheet on the renderer's material by stepping the texture UVs over its cells
/// (colCount x rowCount cells, read left to right, top to bottom, starting at colNumber/rowNumber).
/// </summary>
public class AnimatedTextureExtendedUV : MonoBehaviour
{
    public int colCount = 4;
    public int rowCount = 4;
    public int colNumber = 0;
    public int rowNumber = 0;
    public int totalCells = 16;
    public float fps = 10.0f;
    public bool loop = true;

    // Seconds to wait after a restart before the first frame shows.
    public float m_triggerDelay = 0.0f;

    private float m_time;
    private float m_speed = 1.0f;
    private bool m_bPaused;
    private int m_currentCell = -1;

    private void Update()
    {
        if (m_bPaused)
        {
            return;
        }

        m_time += Time.deltaTime * m_speed;

        float playTime = m_time - m_triggerDelay;
        if (playTime < 0.0f)
        {
            return;
        }

        int cell = (int)(playTime * fps);
        if (cell >= totalCells)
        {
            if (!loop)
            {
                Show(false);
                m_bPaused = true;
                return;
            }
            cell %= totalCells;
        }

        if (cell != m_currentCell)
        {
            SetCell(cell);
        }
    }

    private void SetCell(int cell)
    {
        if (m_currentCell == -1)
        {
            Show(true);
        }
        m_currentCell = cell;

        if (renderer == null)
        {
            return;
        }

        int index = cell + colNumber + rowNumber * colCount;
        Vector2 size = new Vector2(1.0f / colCount, 1.0f / rowCount);
        int u = index % colCount;
        int v = (index / colCount) % rowCount;

        // UV origin is bottom left, the sheet is read from the top row down.
        renderer.material.mainTextureScale = size;
        renderer.material.mainTextureOffset = new Vector2(u * size.x, 1.0f - size.y - v * size.y);
    }

    public void Restart()
    {
        m_time = 0.0f;
        m_currentCell = -1;
        m_bPaused = false;
        Show(false);
    }

    public void Pause(bool bPause)
    {
        m_bPaused = bPause;
    }

    public void Show(bool bShow)
    {
        if (renderer != null)
        {
            renderer.enabled = bShow;
        }
    }

    public void SetSlowMotion(float speed)
    {
        m_speed = speed;
    }
}
