/*
 * Replaces this object's Image sprite with a logo loaded from disk. In app store mode the file
 * name is built from the language and the collector flag. Otherwise it is read from an InGameLogo
 * entry in the config file, and loading is skipped if either the config or the named logo file
 * doesn't exist.
 */
using System.IO;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CLogoChange : MonoBehaviour
    {
        private string configName = "assets/strings/Config.xml";
        private string subDirName = "assets/logos/";

        // Use this for initialization
        void Start()
        {
            LoadLogoSprite();
        }

        void LoadLogoSprite()
        {
            string fileName;

            if (GameController.isAppStoreMode)
            {
                fileName = "logo_" + GameController.language;

                if (GameController.isCollectorMode)
                {
                    fileName += "_ce";
                }

                fileName += ".png";
            }
            else
            {
                // The first capture group holds the value of the Name attribute.
                Regex rx = new Regex("<InGameLogo Name=\"([^\"]*)\" />", RegexOptions.IgnoreCase);

                if (!File.Exists(configName))
                {
                    return;
                }

                string content = File.ReadAllText(configName);

                fileName = rx.Match(content).Groups[1].Value;

                if (!File.Exists(subDirName + fileName))
                {
                    return;
                }
            }

            GetComponent<Image>().sprite = CommonIncludes.LoadNewSprite(subDirName + fileName);
        }
    }
}
