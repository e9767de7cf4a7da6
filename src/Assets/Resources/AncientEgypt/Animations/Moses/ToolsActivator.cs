using UnityEngine;

/// <summary>
/// Инструменты в руках персонажа на время анимации работы; SetReady убирает их, когда анимация закончена
/// </summary>
public class ToolsActivator : MonoBehaviour
{
    public GameObject[] tools = new GameObject[0];

    /// <summary>
    /// Only deactivates. This class never re-enables the tools.
    /// </summary>
    public void SetReady()
    {
        foreach (GameObject tool in tools)
            tool.SetActive(false);
    }
}
