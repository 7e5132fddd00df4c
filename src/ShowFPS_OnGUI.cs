/*
 * Measures the frame rate by counting frames over a window of about two seconds in Update, and
 * draws the latest average in the top-left corner from OnGUI. Start also sets the application
 * target frame rate to 60 and turns the display on.
 */
using UnityEngine;

public class ShowFPS_OnGUI : MonoBehaviour
{
    private float timePassed;
    private int m_FrameCount;
    private float fpsMeasuringDelta = 2.0f;

    private float m_FPS;
    private bool showFPS;

    private void Start()
    {
        Application.targetFrameRate = 60;

        ShowFPS();
    }

    private void ShowFPS()
    {
        showFPS = true;
    }

    private void Update()
    {
        if (showFPS)
        {
            m_FrameCount++;

            timePassed += Time.deltaTime;

            if (timePassed > fpsMeasuringDelta)
            {
                // For example, 125 frames over 2.08 s gives about 60.1. The window closes on the
                // first frame past 2 s, so its length varies slightly.
                m_FPS = m_FrameCount / timePassed;
                timePassed = 0f;
                m_FrameCount = 0;
            }
        }
    }

    private void OnGUI()
    {
        if (showFPS)
        {
            GUIStyle linkStyle = new GUIStyle();
            linkStyle.normal.background = null;
            linkStyle.normal.textColor = Color.white;
            // The font scales with screen height: on a 1080-pixel screen it is 32 pixels. The
            // value shown is rounded to two decimals.
            linkStyle.fontSize = (int)(.03f * Screen.height);
            // 显示在左上角
            GUI.Label(new Rect(10, 10, 200, 200), "FPS: " + (Mathf.Round(m_FPS * 100.0f) / 100.0f), linkStyle);
        }
    }
}
