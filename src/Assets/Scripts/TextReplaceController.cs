/*
 * Loads the string table once, keeps it in a static dictionary, and swaps "%key%" placeholders for
 * localized text in scene UI. Awake sets the working directory, enforces a single surviving
 * instance, reads the dictionary from an external config or from Resources, and localizes the
 * first scene; later scene loads repeat the Text pass. The static getText family serves lookups to
 * other scripts and returns the key itself when no translation exists. Start then renames the game
 * window using the localized title.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine.UI;
using System;
using System.Text;
using System.Runtime.InteropServices;
    namespace game
    {
        public class TextReplaceController : MonoBehaviour
        {
            public static TextReplaceController instance = null;
            /// <summary>
            /// Set only from the external config file; the Resources fallback does not change it.
            /// </summary>
            public static bool isPellaRaMode = false;

            private string configName = "Config";
            private string subDirName = "assets/strings/";
            string xml = ".xml";
            
            /// <summary>
            /// Static and shared by every accessor; until Awake fills it, lookups just return their
            /// keys.
            /// </summary>
            private static Dictionary<string, string> textDictionary = new Dictionary<string, string>();

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            public static extern bool SetWindowTextW(System.IntPtr hwnd, string lpString);

            [DllImport("user32.dll")]
            public static extern System.IntPtr FindWindow(string className, string windowName);

            void Awake()
            {
                // The first command-line argument is the executable path; making its folder
                // current lets relative paths like "assets/strings/" resolve there.
                string s = Environment.GetCommandLineArgs()[0];
                s = Path.GetDirectoryName(s);
                Directory.SetCurrentDirectory(s);
                // Duplicates created by reloading a scene destroy themselves before loading, so
                // the dictionary is filled only once.
                if (instance != null && instance != this)
                {
                    Destroy(this.gameObject);
                    return;
                }
                else
                {
                    instance = this;
                }
                DontDestroyOnLoad(this.gameObject);
                string dictionaryFile = loadInstruction();
                fillDictionary(dictionaryFile);
                // Called by hand because the callback does not run for the scene the object is
                // created in.
                OnLevelWasLoaded(0);

            }

            void Start()
            {
                RenameMainWindow();
            }

            private string loadInstruction()
            {
                if (File.Exists(subDirName + configName + xml))
                {
                    string configText;
                    using (StreamReader sr = new StreamReader(subDirName + configName + xml))
                    {
                        configText = sr.ReadToEnd();
                    }
                    isPellaRaMode = getIsPellaRaCopyrightEnabled(configText);
                    string dictionaryName = getDictionaryName(configText);
                    // If the config names a missing file, loading falls through to the Resources
                    // config instead.
                    if (File.Exists(subDirName + dictionaryName + xml))
                    {
                        using (StreamReader sr = new StreamReader(subDirName + dictionaryName + xml))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }

                TextAsset configFile = Resources.Load<TextAsset>(configName);

                // Resource names have no extension, which getDictionaryName already strips.
                string resourceDictionaryName = getDictionaryName(configFile.text);
                TextAsset dictionaryFile = Resources.Load<TextAsset>(resourceDictionaryName);
                return dictionaryFile.text;
            }

            private string getDictionaryName(string configText)
            {
                int start, finish;
                // Takes the text between the first quote after the label and ".xml", e.g.
                // Dictionary Name="lang.xml" gives "lang".
                start = configText.IndexOf("Dictionary Name");
                start = configText.IndexOf('"', start) + 1;
                finish = configText.IndexOf(xml, start) - start;
                return configText.Substring(start, finish);
            }

            private bool getIsPellaRaCopyrightEnabled(string configText)
            {
                int start, finish;
                start = configText.IndexOf("PellaRaCopyright");
                start = configText.IndexOf('"', start) + 1;
                // Value between the quotes after the label, compared case-insensitively with
                // "true".
                finish = configText.IndexOf('"', start) - start;
                return configText.Substring(start, finish).ToLower() == "true" ? true : false;
            }

            private void fillDictionary(string xmlText)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlText);
                // Only phrase elements inside group children of the root are read; other nodes are
                // skipped.
                foreach (XmlNode node in doc.DocumentElement)
                {
                    if (node.Name != "group")
                        continue;
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name != "phrase")
                            continue;
                        if (childNode.Attributes.Count < 2)
                            continue;
                        // Attributes are taken by position, not name: the first is the key,
                        // wrapped in % to match placeholders, the second the value.
                        string key = '%' + childNode.Attributes[0].Value + '%';
                        // A tilde in the stored text becomes a line break.
                        string value = childNode.Attributes[1].Value.Replace('~', '\n');
                        // On a duplicate key the first value wins and the repeat is only logged.
                        if(textDictionary.ContainsKey(key))
                        {
                            Debug.Log("Double Key:" + key);
                        }
                        else
                        {
                            textDictionary.Add(key, value);
                        }
                    }
                }
            }

            void OnLevelWasLoaded(int level)
            {
                if(!isPellaRaMode)
                {
                    textDictionary.Remove("%copyright_text%");
                    textDictionary.Add("%copyright_text%", " ");
                }

                // FindObjectsOfType returns only active canvases, but the true flag includes
                // inactive Text beneath them.
                Canvas[] canvases = GameObject.FindObjectsOfType<Canvas>();
                foreach (Canvas can in canvases)
                {
                    Text[] textObjects = can.GetComponentsInChildren<Text>(true);
                    foreach (Text textObj in textObjects)
                    {
                        // Text that is not a known key passes through unchanged.
                        textObj.text = getText(textObj.text);
                    }
                }
            }

            public static string getText(string key)
            {
                string value;
                textDictionary.TryGetValue(key, out value);
                // Missing and empty translations both fall back to the key.
                if ((value == null) || (value == String.Empty))
                {
                    return key;
                }
                return value;
            }

            public static string getTextByKey(string key)
            {
                string retVal = getText('%' + key + '%');
                // A result still starting with % means the lookup failed, so the bare key is
                // returned, e.g. "saveSound" unknown → "saveSound".
                return retVal[0] == '%' ? key : retVal;
            }

            public static string getTextWithParameter<T>(string key, T parameter)
            {
                string retVal = getTextByKey(key);
                if ('%' + key + '%' == retVal)
                    return key;
                // Replaces every "#p", e.g. "Level #p" with 3 gives "Level 3".
                return (retVal.Replace("#p", parameter.ToString()));
            }

            public string getTextWithParameters(string key, string[] parameters)
            {
                // Unlike the other accessors, this expects the key already wrapped in %.
                string retVal = getText(key);
                if (key == retVal)
                    return key;

                StringBuilder sb = new StringBuilder(retVal);
                // Fills "#p" markers left to right, one per parameter, e.g. "#p of #p" with
                // ["2","5"] gives "2 of 5"; extra parameters are ignored, extra markers stay.
                for (int i = 0; i < parameters.Length; ++i)
                {
                    int index = sb.ToString().IndexOf("#p");
                    if (index >= 0)
                        sb.Replace("#p", parameters[i], index, 2);
                }
                return sb.ToString();
            }
            
            private void RenameMainWindow()
            {
                string newTitle = string.Empty;
                if (GameController.isCollectorMode)
                {
                    newTitle = getTextByKey("TitleName_CE");
                }
                else
                {
                    newTitle = getTextByKey("TitleName");
                }
                string _title = Application.productName;
                // Finds the window by its current title, the product name, before setting the
                // localized one.
                IntPtr wind = FindWindow(null, _title);
                SetWindowTextW(wind, newTitle);
            }

        }
    }
