/*
 * Runs the in-game menu. Escape closes the first open child panel; if none is open, it asks the
 * parent to hide the menu with a showInGameMenu message. Scene buttons reset the time scale before
 * loading, and "RestartScene" reloads the active scene. showSimplePanel fills a confirmation panel
 * whose yes button loads the chosen scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace game
{
    public class InGameMenu : MonoBehaviour
    {
        public GameObject parent = null;
        public List<GameObject> child_panels;

        void Awake()
        {
            // Defaults to the transform's parent, which receives the close message.
            if (parent == null)
                parent = transform.parent.gameObject;
        }

        void LateUpdate()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                foreach (GameObject g in child_panels)
                {
                    // Each press closes one panel, in list order; the menu itself closes only when
                    // no panel is open.
                    if (g.activeSelf)
                    {
                        g.SetActive(false);
                        return;
                    }
                }
                closePanel();
            }
        }

        public void closePanel()
        {
            parent.SendMessage("showInGameMenu", false);
        }

        public void moveToScene(string scene_name)
        {
            // Time scale returns to 1 before any load, so the next scene does not inherit a
            // changed one.
            Time.timeScale = 1;
            if (scene_name == "RestartScene")
            {
                CSceneManager.Instance.moveToScene(SceneManager.GetActiveScene().name, false); // reset current
            }
            else
                CSceneManager.Instance.moveToScene(scene_name, false);
        }

        public void showSimplePanel(string next_scene)
        {
            GameObject panel = child_panels.Find((GameObject p) => { return p.name == "simple_panel"; });
            if (panel == null)
                return;
            // The title text is looked up by next_scene plus "Message"; for example,
            // "RestartScene" reads the key "RestartSceneMessage".
            CommonIncludes.getChildGameObject(panel, "title").GetComponent<Text>().text = TextReplaceController.getTextByKey(next_scene + "Message");
            panel.SetActive(true);
            CSoundManager.buttonClick(null);
            // Old listeners are removed first, so repeated calls don't stack and the button loads
            // only the latest scene.
            CommonIncludes.getChildGameObject(panel, "yes_button").GetComponent<Button>().onClick.RemoveAllListeners();
            CommonIncludes.getChildGameObject(panel, "yes_button").GetComponent<Button>().onClick.AddListener(() =>
            {
                moveToScene(next_scene);
            });
        }
    }
}
