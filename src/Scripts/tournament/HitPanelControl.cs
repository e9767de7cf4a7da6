using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace tournament
{
    /// <summary>
    /// Панель прицеливания: клик по цели на сопернике задает LastHit турнира, клик мимо целей - промах.
    /// </summary>
    public class HitPanelControl : MonoBehaviour
    {
        [Serializable]
        public class HitTarget
        {
            public Button Target;
            public HitMenuState Hit;
        }

        public List<HitTarget> Targets;

        private TournamentControoller controller;

        private void Awake()
        {
            controller = GetComponentInParent<TournamentControoller>();
            foreach (HitTarget target in Targets)
            {
                HitMenuState hit = target.Hit;
                target.Target.onClick.AddListener(() => setLastHit(hit));
            }
        }

        //пустое нажатие: ни одна цель не задета
        public void SetLastHit()
        {
            setLastHit(HitMenuState.MISS);
        }

        private void setLastHit(HitMenuState hit)
        {
            controller.LastHit = hit;
            gameObject.SetActive(false);
        }
    }
}
