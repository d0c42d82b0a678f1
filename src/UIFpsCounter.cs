/*
 * Shows an approximate frame rate in the TextMeshPro label on the same object. A coroutine samples
 * the duration of a single frame roughly every 0.6 seconds, and Update copies the latest text into
 * the label each frame.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class UIFpsCounter : MonoBehaviour
{

    private TextMeshProUGUI fpsText;
    private float count;
    private string label = string.Empty;
    
    private void Awake()
    {
        fpsText = GetComponent<TextMeshProUGUI>();
    }

    IEnumerator Start()
    {
        GUI.depth = 2;
        for (; ; )
        {
            yield return new WaitForSeconds(0.1f);

            // Uses one frame's unscaled delta, so time scaling has no effect; a 0.02 s frame gives
            // 50 FPS.
            count = (1 / Time.unscaledDeltaTime);
            label = Mathf.Round(count) + " FPS";

            yield return new WaitForSeconds(0.5f);
        }
    }

    void Update()
    {
        fpsText.text = label;
    }


}
