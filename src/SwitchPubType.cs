/*
 * Returns the panel for a PanType from one of two arrays: pansPt when isBigSquare is true, pansGd
 * otherwise. An out-of-range ID gives null.
 */
using UnityEngine;

public class SwitchPubType : MonoBehaviour
{
    public GameObject[] pansPt;
    public GameObject[] pansGd;

    public GameObject GetPan(PanType ID)
    {
		if (isBigSquare())
		{
			if (ID >= 0 && (int)ID < pansPt.Length)
			{
                return pansPt[(int)ID];
            }
			return null;
		}
		else
		{
			if (ID >= 0 && (int)ID < pansGd.Length)
			{
				return pansGd[(int)ID];
			}
			return null;
		}
	}

	public bool isBigSquare()
	{
		// Converts the longer screen side from pixels to 160-dpi units. For example, 1920 px at
		// 480 dpi gives 640, which is above 530 and so counts as small.
		float longSide = Mathf.Max(Screen.width, Screen.height) * 160 / PluginScript.Instance.dpi();
		// Returns true whenever pub is off, whatever the screen size.
		if (!PluginScript.Instance.pub || longSide <= 530.0f)
		{
			//bigsquare
			return true;
		}
		//small
		return false;
    }
}
