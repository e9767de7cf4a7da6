using UnityEngine;

namespace game
{
    /// <summary>
    /// Инструменты в руках работника на время работы; SetReady убирает их, когда анимация закончена
    /// </summary>
    public class ToolsActivator : MonoBehaviour
    {
        public GameObject[] tools = new GameObject[0];

        public void SetReady()
        {
            foreach (GameObject tool in tools)
                tool.SetActive(false);
        }
    }
}
