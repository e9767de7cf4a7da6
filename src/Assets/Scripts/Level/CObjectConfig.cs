/*
 * Tracks which of an object's stages is current, counting from 1, and finds stages by name.
 */
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Стадии объекта: current_stage считается с 1, -1 - все стадии пройдены
    /// </summary>
    [System.Serializable]
    public class CObjectConfig
    {
        public int current_stage = 1;
        public Stage[] arr_stage = new Stage[0];
        public UnityEvent DefaultInteraction = new UnityEvent();

        public Stage getCurrentStage()
        {
            // Out of range, including -1 and an empty array, gives null; current_stage 2 gives
            // arr_stage[1].
            if (current_stage < 1 || current_stage > arr_stage.Length)
                return null;
            return arr_stage[current_stage - 1];
        }

        public Stage getStageByName(string stage_name)
        {
            return System.Array.Find(arr_stage, s => s.StageName == stage_name);
        }

        public void setStageByName(string stage_name)
        {
            int index = System.Array.FindIndex(arr_stage, s => s.StageName == stage_name);
            // An unknown name leaves the current stage as it was.
            if (index >= 0)
                current_stage = index + 1;
        }
    }
}
