/*
 * Counts markers added to this object and, once the count reaches ObjectiveCount, adds one hidden
 * resource of ObjectiveSprite to the level a single time.
 */
namespace game
{
    using UnityEngine;

    public class MarkerCounter : MonoBehaviour
    {

        public int CurrentCount { get; private set; }

        public int ObjectiveCount = 1;
        public Sprite ObjectiveSprite;

        private bool objectiveComplete = false;

        public void AddMarker()
        {
            CurrentCount += 1;
            // With ObjectiveCount 3 the third call grants the resource; objectiveComplete stops
            // later calls from granting it again, although the count keeps growing.
            if (CurrentCount >= ObjectiveCount && !objectiveComplete)
            {
                CLevelController.Instance.AddHidenResources(ObjectiveSprite, 1);
                objectiveComplete = true;
            }
        }
    }
}
