/*
 * Holds one stage's data for the Unity inspector: price, income, workers, work time, flags and
 * interaction events.
 */
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Стадия объекта: цена, доход, работники и время работы
    /// </summary>
    [System.Serializable]
    public class Stage
    {
        public string StageName = string.Empty;
        public StageNeed Need;
        public StageIncom Incom;
        public StageNeedWorker[] Workers = new StageNeedWorker[0];
        public float WorkTime;
        public bool isPapallelWorks;
        public bool not_press;
        public bool danger;
        public string AwardProgressName = string.Empty;
        public Interaction interaction;

        public Stage()
        {
            // Each stage made here gets its own empty need and income lists and its own
            // interaction events, so these are not shared between stages.
            Need.Resources = new ResourceList();
            Incom.Resources = new ResourceList();
            interaction.StartInteraction = new UnityEventFloat();
            interaction.EndInteraction = new UnityEvent();
        }
    }
}
