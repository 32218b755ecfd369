/*
 * Reads rgbColor as a decimal integer and tints the GUIText material with its bytes; "16711680"
 * (0xFF0000) gives pure red.
 */
using UnityEngine;

public class GUITextColor : MonoBehaviour 
{
    public string rgbColor;

    void Start()
    {
        int rgbValue = int.Parse(rgbColor);
        
		float r = ((rgbValue & 0xff0000) >> 16) / 255f;
        float g = ((rgbValue & 0xff00) >> 8) / 255f;
        float b = (rgbValue & 0xff) / 255f;

		Color c = new Color(r, g, b);
		
        guiText.material.color = c;
    }
}
