/*
 * Goblin that raids sawmills listed in all_targets; only a dog can fight it. goToTargetObject
 * claims the first free sawmill, disables its click collider, shows its red marker and walks
 * there. On arrival, startWorking either drops an inactive target or works it for 10 seconds,
 * advances its stage and carries a bag back to movePositions[0]. Going home, or finding no target,
 * hides the goblin in wait for 7 seconds and until the base pause lifts, then it tries again.
 * startFight and freezeEnemy give a claimed sawmill back by restoring its collider and markers.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace game{

  public class EnemyGoblinWoodcutter : CEnemy
  {
    /// <summary>
    /// Checked in list order, so earlier sawmills are claimed first.
    /// </summary>
    public List<CUniversalObject> all_targets;  //целевые лесопилки
    /// <summary>
    /// While set, this sawmill's collider is off and its marker_red is on.
    /// </summary>
    private CUniversalObject target_object;  //лесопилка
    /// <summary>
    /// While true, goToTargetObject hides the goblin instead of looking for work.
    /// </summary>
    public bool go_to_base = false;
    private bool is_bubble_visible = false;
    private GameObject bubble_pos = null;
    public ResourceList dog_scary_need;
    private bool is_worked = false;

    private void Start(){
      base.Start();
      // bubble_pos is looked up under marker, so the bubble depends on that child.
      bubble_pos = CommonIncludes.getChildGameObject(marker, "bubble_pos");
    }

    override protected IEnumerator destroyEnemy(){
      // Same run home as EnemyGoblin, but movement is also paused after hiding and the
      // always-visible marker is left alone.
      float tmp_speed = speed;
      resetSpeed(4f);
      moveIndex = 0;
      moveTo (movePositions [0]);
      yield return new WaitWhile(() => moveIndex == 0);
      StateMashine.SetTrigger (trigerStop);
      setVisible (false);
      pauseMove (true);
      resetSpeed(tmp_speed);
      CEnemyController.Instance.destroyEnemy (this);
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
      if (w_type == E_PEOPLE_TYPE.E_DOG) {
        return true;
      }
      return false;
    }

    public override bool isTargetSetted(E_PEOPLE_TYPE w_type = E_PEOPLE_TYPE.E_HERO){
      return target_setted;
    }

    protected void OnMouseUp(){
      if (!isAlive() || !isVisible())
      {
        return;
      }
      CLevelController.Instance.block_object_click = true;
      // Needs a dog and no target yet; the price is charged only if the dog accepted the target.
      if (CUnitController.Instance.getWorkerByType (E_PEOPLE_TYPE.E_DOG) && !target_setted) {
        if (!CLevelController.Instance.EnoughResources(dog_scary_need)) {
          return;
        }
        target_setted = CUnitController.Instance.getWorkerByType (E_PEOPLE_TYPE.E_DOG).GetComponent<FightingWeapon> ().addTargetEnemy (this, true);
        if (target_setted) {
          CLevelController.Instance.EnoughAndConsiderPrice(dog_scary_need);
        }
        if (marker) {
          marker.SetActive (target_setted);
        }
      }
    }

    override protected void scary(){
      //пугаем рабочих в зоне радара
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

    //начало боя - освобождаем захваченную лесопилку
    public override void startFight(CWorker warrior){
      // A fight releases any claimed sawmill and turns its enemy_marker back on, so it can be
      // claimed again.
      if(target_object){
        //активируем клик объекта
        target_object.gameObject.GetComponent<Collider2D>().enabled = true;
        //отключаем имеющийся знак о том, что здесь гоблин
        CommonIncludes.getChildGameObject(target_object.gameObject,"marker_red").SetActive(false);
        CommonIncludes.getChildGameObject (target_object.gameObject, "enemy_marker").SetActive (true);
        target_object = null;
      }
      go_to_base = false;
      base.startFight(warrior);
    }

    //базовое состояние стоит до тех пор, пока не достигнута цель
    protected override void Arrived(){
      // Dead goblins and ordinary movement use the base arrival.
      if (!isAlive ()) {
        base.Arrived ();
        return;
      }
      if (!custom_enemy_move) {
        base.Arrived ();
        return;
      }
      // Arriving with a claimed sawmill starts work; arriving without one, e.g. at base, picks the
      // next step.
      if (target_object) {
        StartCoroutine (startWorking ());
      }else{
        goToTargetObject ();
      }
    }

    protected override bool enableCustomMove(){
      // Custom movement is always accepted; goToTargetObject decides where to go.
      goToTargetObject ();
      return true;
    }

    private void goToTargetObject(){
      //возвращается на базу
      if (go_to_base) {
        // On the way home the go trigger is set, and wait hides the goblin and retries later.
        StateMashine.SetTrigger (trigerGo);
        StartCoroutine (wait ());
        return;
      }
      //ищет свободную лесопилку и захватывает её - показывает маркер захвата
      foreach (CUniversalObject v in all_targets) {
        GameObject enemy_marker = CommonIncludes.getChildGameObject (v.gameObject, "enemy_marker");
        // A sawmill counts as free when its enemy_marker is active and getVMarkerState is 0.
        if (enemy_marker.activeSelf && v.getVMarkerState() == 0) {
          v.gameObject.GetComponent<Collider2D> ().enabled = false;
          CommonIncludes.getChildGameObject (v.gameObject, "marker_red").SetActive (true);
          enemy_marker.SetActive (false);
          target_object = v;
          go_to_base = false;
          setVisible (true);//на случай, если перед этим был скрыт
          pauseMove (false);
          moveTo (target_object.getPlacePos ());
          return;
        }
      }
      //если гоблин скрыт (возвращался на базу) и больше нет целевых лесопилок - ждем приятно.
      if (!isVisible ()) {
        // A hidden goblin with nothing to claim starts another round of wait.
        StartCoroutine (wait ());
        return;
      }
      //гоблин уже находится снаружи избушки, но цель как будто пропала - возвращается на базу
      go_to_base = true;
      target_object = null;
      moveTo (movePositions[0]);
      return;
    }

    private IEnumerator startWorking(){
      //условие против повторного запуска этого метода
      if(is_worked){
        yield break;
      }
      is_worked = true;
      Stage work_stage = target_object.config.getCurrentStage ();
      // A missing stage, or one whose name contains "inactive", is dropped. goToTargetObject runs
      // before the markers come back, so the same sawmill, whose enemy_marker is still off, cannot
      // be picked again at once.
      if (work_stage == null || work_stage.StageName.Contains ("inactive")) {
        CUniversalObject dropped_object = target_object;
        goToTargetObject ();
        dropped_object.gameObject.GetComponent<Collider2D>().enabled = true;
        CommonIncludes.getChildGameObject(dropped_object.gameObject,"marker_red").SetActive(false);
        CommonIncludes.getChildGameObject (dropped_object.gameObject, "enemy_marker").SetActive (true);
      } else {
        StateMashine.SetTrigger (trigerWork);
        // Starts the stage's interaction at 0, stops and faces the sawmill.
        work_stage.interaction.StartInteraction.Invoke (0f);
        pauseMove (true);
        nextDirection (target_object.transform.position, true);
        // After 10 s, if the sawmill is still claimed (startFight or freezeEnemy clear it), it
        // advances a stage and is released; either way the goblin walks home with the bag.
        StartCoroutine (waitStopTime (10f, () => {
          //по истечении времени проверяем флаг убыли целевого объекта
          if (target_object) {
            CommonIncludes.getChildGameObject (target_object.gameObject, "marker_red").SetActive (false);
            target_object.GoToNextStage ();
            target_object = null;
          }
          StateMashine.SetTrigger (trigerGoWithBag);
          go_to_base = true;
          moveTo (movePositions[0]);
        }));
      }
      is_worked = false;
    }

    //прячется на базе 7 секунд, затем ждет снятия паузы баз
    private IEnumerator wait(){
      // While hidden, HP is 0 and targeting is cleared; after 7 s, and once pause_all_bases is
      // false, HP returns to max_HP and the search starts again.
      pauseMove (true);
      setVisible (false);
      current_HP = 0f;
      setTarget (false,null);
      yield return new WaitForSeconds (7f);
      //его отвлекли на время битвы - ждем ее окончания
      yield return new WaitWhile (() => CEnemyController.Instance.pause_all_bases == true);
      //возвращаем здоровье
      current_HP = max_HP;
      go_to_base = false;
      goToTargetObject ();
    }

    public override void freezeEnemy(bool b){
      // Freezing releases a claimed sawmill, and unfreezing sends the goblin home with the go
      // trigger; both then reach the base freeze.
      if (b) {
        //проверим, нет ли избушки, которую не успели захватить
        if (target_object) {
          //активируем клик объекта
          target_object.gameObject.GetComponent<Collider2D>().enabled = true;
          //отключаем имеющийся знак о том, что здесь гоблин
          CommonIncludes.getChildGameObject(target_object.gameObject,"marker_red").SetActive(false);
          CommonIncludes.getChildGameObject (target_object.gameObject, "enemy_marker").SetActive (true);
          target_object = null;
        }
      } else {
        StateMashine.SetTrigger (trigerGo);
        go_to_base = true;
        moveTo (movePositions[0]);
      }
      base.freezeEnemy (b);
    }
  }
}
