/*
 * Shows a fixed hover bubble for a scene object. Start builds the BubbleInfo once from the title
 * and NeedResources; while the cursor is over the object, Update shows it every frame at
 * BubblePos, which is assigned from outside. Entering and leaving also toggle the optional
 * HitCircle.
 */
using UnityEngine;

namespace game{
  public class EnemyBubble : MonoBehaviour
  {
    public GameObject HitCircle;
    public string BubbleTitle = "scary_enemy";
    public ResourceList NeedResources;
    private bool IsBubbleVisible = false;
    private BubbleInfo Info;
    public Transform BubblePos { get; set; }

    void Start()
    {
      Info = new BubbleInfo(BubbleTitle, transform.position, NeedResources, null, string.Empty, false);
    }

    void OnMouseEnter()
    {
      IsBubbleVisible = true;
      if (HitCircle) {
        HitCircle.SetActive (true);
      }
    }

    void OnMouseExit()
    {
      CLevelController.Instance.Bubble.hideBubble();
      IsBubbleVisible = false;
      if (HitCircle) {
        HitCircle.SetActive (false);
      }
    }

    private void showBubble()
    {
      CLevelController.Instance.Bubble.ShowBubble(Info, 0.25f);
      CLevelController.Instance.Bubble.updatePosition(BubblePos.position);
    }

    void Update()
    {
      if(IsBubbleVisible)
        showBubble();
    }
  }
}
