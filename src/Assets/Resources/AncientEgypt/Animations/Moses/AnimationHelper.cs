/*
 * Helper for a child object's Animator. AnimationEnd sends the parent CPeople home, readies its
 * ToolsActivator and fires FinishAnimation. RotationTo turns a degree angle into a direction
 * point. StartSound plays a clip by index.
 */
using UnityEngine;
using game;

public class AnimationHelper : MonoBehaviour
{
    public AudioClip[] AudioClips;

    void AnimationEnd()
    {
        GetComponentInParent<CPeople>().goHome();
        GetComponent<ToolsActivator>().SetReady();
        GetComponent<Animator>().SetTrigger("FinishAnimation");
    }

    void RotationTo(float angle)
    {
        float t = angle * Mathf.Deg2Rad;
        Vector3 v = new Vector3(Mathf.Cos(t), Mathf.Sin(t), 0);
        GetComponentInParent<CPeople>().nextDirection(transform.parent.position - v, false);
    }

    public void StartSound(int index)
    {
        CSoundManager.StartSound(this, GetComponent<AudioSource>(), AudioClips[index]);
    }
}
