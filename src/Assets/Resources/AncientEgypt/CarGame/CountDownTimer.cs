/*
 * Counts a level timer down once per frame in a coroutine, showing minutes and seconds and an
 * optional fill image, then calls the supplied callback. A pause set by PauseTimer is used up
 * first: it freezes the main countdown and shows the pause icon, which flies to its resting place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CountDownTimer : MonoBehaviour {
    public Text text;
    public Image image;
    public Image pause_image;
    public float pause_time = -1;
    private Vector3 default_image_pos;

    public delegate void doAfter();

    // Start is called before the first frame update
    void Start () {
        // Resting place of the pause icon, taken before any flight moves it.
        default_image_pos = pause_image.transform.position;
    }

    public void StartTimer (float second, doAfter func) {
        StartCoroutine (countDown (second, func));
    }

    IEnumerator countDown (float time, doAfter func) {
        float start_time = time;
        while (time > 0) {
            // Pause time is spent before main time, so a 7-second pause delays the finish by 7
            // seconds.
            if (pause_time > 0) {
                pause_time -= Time.deltaTime;
                pause_image.enabled = true;
                yield return null;
            } else {
                pause_image.enabled = false;
                time -= Time.deltaTime;
                // The cast binds before the division: 75.4 seconds shows as 1:15.
                text.text = string.Format ("{0}:{1:00}", (int) time / 60, (int) time % 60);
                if (image)
                    image.fillAmount = time / start_time;
                yield return null;
            }
        }
        text.text = "0:00";
        func ();
    }

    public void PauseTimer (float _time,Vector3 from_pos) {
        // Replaces any remaining pause instead of adding to it.
        pause_time = _time;
        StartCoroutine (flyImage (from_pos));
    } 

    IEnumerator flyImage(Vector3 from_pos)
    {
        var maxTimer = 0.5f;
        var currentTimer = 0f;
        // Keeps the icon's own depth, and the move lasts 0.5 seconds.
        from_pos.z = default_image_pos.z;
        while (currentTimer < maxTimer)
        {
            currentTimer += Time.deltaTime;
            pause_image.transform.position = Vector3.Lerp(from_pos, default_image_pos, currentTimer / maxTimer);

            yield return new WaitForEndOfFrame();
        }
    }
}
