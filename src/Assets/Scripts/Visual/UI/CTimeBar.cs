/*
 * A progress bar that fills an Image from empty to full over a given time and then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTimeBar : MonoBehaviour
{
    Image image;

    private float allTime;
    private float currentTime;

    void Start()
    {
        // Takes the second Image in the hierarchy order returned by GetComponentsInChildren.
        image = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>()[1];

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Restarts from zero; with 4 s the fill is 0.5 after 2 s.
    /// </summary>
    public void StartFilling(float _allTime)
    {
        allTime = _allTime;
        currentTime = 0;

        gameObject.SetActive(true);
    }

    void Update()
    {
        if (!image.enabled)
            return;

        currentTime += Time.deltaTime;

        // Clamps at the end so the final fill is exactly 1.
        if (currentTime >= allTime)
        {
            gameObject.SetActive(false);
            currentTime = allTime;
        }

        image.fillAmount = currentTime / allTime;
    }
}
