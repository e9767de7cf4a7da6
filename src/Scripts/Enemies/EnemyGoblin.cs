/*
 * Goblin enemy that only a dog can be sent against. Its scary pass kicks the first worker in the
 * kick zone that takeCaptiveMe accepts, flinging it into the goblin base, then pauses kicking for
 * aggro_pause_timer. Other workers in the radar zone are scared, except dogs aimed at another
 * enemy. A click, when a dog exists and resources suffice, aims the dog at the goblin and charges
 * dog_scary_need. When destroyed, the goblin runs back to its first move position at speed 4
 * before it disappears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game{
  public class EnemyGoblin : CEnemy
  {
    //пауза между пинками
    [SerializeField]
    private float aggro_pause_timer = 3f;
    //таймер пауззы гоблина для пинка
    [SerializeField]
    private float worker_attack_timer = 1.5f;
    /// <summary>
    /// Set when a kick lands and cleared after aggro_pause_timer seconds; while it is set, scary
    /// does nothing, not even scaring.
    /// </summary>
    private bool aggro_pause_enable = false;
    //зона для пинков
    public Collider kick_zone;
    /// <summary>
    /// Price checked and charged when a click sets the dog on this goblin; the bubble shows it too.
    /// </summary>
    public ResourceList dog_scary_need;
    private bool go_to_base = false;
    private bool is_bubble_visible = false;
    private GameObject bubble_pos = null;

    private void Start(){
      base.Start();
      // bubble_pos is looked up under marker, so the bubble depends on that child.
      bubble_pos = CommonIncludes.getChildGameObject(marker, "bubble_pos");
    }

    override protected IEnumerator destroyEnemy(){
      // Saves the speed, runs at 4 from movePositions[0] and waits until moveIndex leaves 0; then
      // it stops, hides, restores the speed, destroys the always-visible marker and unregisters.
      float tmp_speed = speed;
      resetSpeed(4f);
      moveIndex = 0;
      moveTo (movePositions [0]);
      yield return new WaitWhile(() => moveIndex == 0);
      StateMashine.SetTrigger (trigerStop);
      setVisible (false);
      resetSpeed(tmp_speed);
      if (always_visible_marker) {
        Destroy (always_visible_marker);
        always_visible_marker = null;
      }
      CEnemyController.Instance.destroyEnemy (this);
    }

    override protected void scary(){
      //представляется гоблину, но получает отказ в виде миролюбивого пинка
      if(!aggro_pause_enable && radar_zone.enabled){
        List<CWorker> kick_workers_in_zone = CUnitController.Instance.getWorkersInZone (kick_zone.bounds,true);
        foreach (CWorker v in kick_workers_in_zone) {
          // Only the first worker that takeCaptiveMe accepts is kicked, and the return below means
          // no one is scared on that pass.
          if (v.takeCaptiveMe (this)) {
            CWorker target = v;
            aggro_pause_enable = true;
            StartCoroutine (CommonIncludes.doAfterSeconds (aggro_pause_timer, () => {
              aggro_pause_enable = false;
            }));
            // Kick timeline over worker_attack_timer (1.5 s by default): the goblin stops, plays
            // "kick" on layer 1, launches the worker at half time (0.75 s) and resets the working
            // layer at the end.
            StartCoroutine(waitStopTime(worker_attack_timer));
            //поворачиваем гоблина к цели
            nextDirection(target.transform.position,true);
            StateMashine.Play ("kick",1);
            StartCoroutine (CommonIncludes.doAfterSeconds (worker_attack_timer, () => {
              StateMashine.SetTrigger("ResetWorkingLayer");
            }));
            //хватаем целевого хироя и отправляем на базу гоблинов
            StartCoroutine(CommonIncludes.doAfterSeconds(worker_attack_timer/2f,() => StartCoroutine(kickWorker(target))));
            return;
          }
        }
        //остальных в зоне радара пугаем
        List<CWorker> workers_in_zone = CUnitController.Instance.getWorkersInZone (radar_zone.bounds,false);
        // Dogs aimed at another enemy are left out; a dog sent at this goblin is still scared.
        workers_in_zone.RemoveAll (d => {
          //пса, нацеленного не на этого гоблина, не пугаем
          return (d.unit_type == E_PEOPLE_TYPE.E_DOG && d.GetComponent<FightingWeapon>().target_enemy != this);
        });
        foreach (CWorker v in workers_in_zone) {
          v.ScareMe (this);
        }
      }
    }

    void OnMouseEnter(){
      is_bubble_visible = true;
    }

    void OnMouseExit(){
      CLevelController.Instance.Bubble.hideBubble();
      is_bubble_visible = false;
    }

    protected virtual void showBubble(){
      CLevelController.Instance.Bubble.ShowBubble(new BubbleInfo(
        "scary_enemy",
        bubble_pos.transform.position,
        dog_scary_need,
        null,
        string.Empty,
        false), 0.25f);
    }

    void Update(){
      base.Update();
      if (is_bubble_visible)
      {
        showBubble();
        CLevelController.Instance.Bubble.updatePosition(bubble_pos.transform.position);
      }
    }

    public override bool checkWarriorType(E_PEOPLE_TYPE w_type){
      // Only dogs may fight this goblin.
      if (w_type == E_PEOPLE_TYPE.E_DOG) {
        return true;
      }
      return false;
    }

    public override bool isTargetSetted(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO){
      // Ignores the type argument and reports the single flag set by OnMouseUp.
      return target_setted;
    }

    protected void OnMouseUp(){
      if (!isAlive () || !isVisible () || go_to_base) {
        return;
      }
      CLevelController.Instance.block_object_click = true;
      // Needs a dog and no target yet; the price is charged only if addTargetEnemy accepted, and
      // the marker shows that result.
      if (CUnitController.Instance.getWorkerByType (E_PEOPLE_TYPE.E_DOG) && !target_setted) {
        if (!CLevelController.Instance.EnoughResources (dog_scary_need)) {
          return;
        }
        target_setted = CUnitController.Instance.getWorkerByType (E_PEOPLE_TYPE.E_DOG).GetComponent<FightingWeapon> ().addTargetEnemy (this, true);
        if (target_setted) {
          CLevelController.Instance.EnoughAndConsiderPrice (dog_scary_need);
        }
        if (marker) {
          marker.SetActive (target_setted);
        }
      }
    }

    private IEnumerator kickWorker(CWorker worker){
      // Without a "goblin_base" object nothing happens.
      CUniversalObject goblin_base = CLevelController.Instance.getUniObject("goblin_base");
      if(goblin_base){
        //звук подскока
        goblin_base.StartSound(LevelSounds.Instance.kick_worker);
        Vector3 base_pos = goblin_base.transform.position;
        Vector3 from_pos = worker.transform.position;
        //разворот перед полетом
        worker.nextDirection(worker.transform.position - new Vector3(0f,1f),true);
        Vector3 from_rotation = worker.transform.rotation.eulerAngles;
        float elapsed_time = .0f;
        float fly_timer = 1f;
        // The worker moves in a straight line to the base over 1 s at depth -1.5.
        while (elapsed_time < fly_timer) {
          elapsed_time += Time.deltaTime;
          Vector3 new_pos = Vector3.Lerp(from_pos, base_pos, elapsed_time / fly_timer);
          worker.setCurrentPosition(new_pos,-1.5f);
          //кручение во время полета
          float y_rotation = Mathf.Lerp(from_rotation.y,from_rotation.y + 1500f,elapsed_time/fly_timer) % 360f;
          worker.transform.rotation = Quaternion.Euler(from_rotation.x,y_rotation,from_rotation.z);
          yield return new WaitForEndOfFrame();
        }
        // Restores the start rotation, places the worker at the base, hides it and hands it to
        // GoblinBaseController.
        worker.transform.rotation = Quaternion.Euler(from_rotation);
        worker.setCurrentPosition(base_pos);
        //отправляем хироя внутрь гоблин-базы
        worker.setVisible(false);
        goblin_base.gameObject.GetComponent<GoblinBaseController>().addWorker(worker);
      }
    }
  }

}
