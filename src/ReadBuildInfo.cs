/*
 * Loads a text asset from Resources at startup and draws its contents as a build label near the
 * bottom-left of the screen.
 */
using UnityEngine;
using System.IO;
using System.Text;

public class ReadBuildInfo : MonoBehaviour 
{
	public string strBuildInfo = string.Empty;

    void Start()
    {
        strBuildInfo = ReadFromResourcesForSetup("FrontendBuildInfo");
    }

    void OnGUI()
    {
        // A 350 by 30 label, 10 pixels from the left and 40 pixels above the bottom edge.
        GUI.Label(new Rect(10, Screen.height - 40, 350, 30), "Build " + strBuildInfo);
    }

    /// <summary>
    /// The asset is loaded by name without its extension, and kept lines are joined with no
    /// separator. A line longer than two characters that starts with "//" is skipped, but lines of
    /// two characters or fewer are always kept, so "// x", "1.2", "ab" gives "1.2ab". A missing
    /// asset logs a warning and returns an empty string.
    /// </summary>
    public static string ReadFromResourcesForSetup(string FileName)
    {
        string       LineVar    = string.Empty;
        StringBuilder retStr      = new StringBuilder();
        TextAsset binAsset = Resources.Load(FileName) as TextAsset;
        StringReader fileReader = null;

        if (binAsset != null)
            fileReader = new StringReader(binAsset.text);

        if (fileReader == null)
        {
            Debug.LogWarning(FileName + ".txt not found in RESOURCES folder or its not readable!");
        }
        else
        {
            while ((LineVar = fileReader.ReadLine()) != null)
            {
                if (LineVar.Length > 2)
                {
                    string tmp = LineVar.Substring(0, 2);
                    if (tmp.Equals("//") == false)
                    {
                        retStr.Append(LineVar);
                    }
                }
                else
                {
                    retStr.Append(LineVar);
                }
            }
        }

        if (fileReader != null)
            fileReader.Close();

        return retStr.ToString();
    }
}
