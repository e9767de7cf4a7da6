/*
 * Runs a multi-stage boss fight on top of CEnemy. In stage one, each click on the boss needs one
 * unit of the current step resource and turns a mercenary against the boss. startFight collects
 * the arriving warriors and places extra ones on offset points. The first warrior starts
 * considerPrice, which polls NeedStepByStep every quarter second and drains the timing slider.
 * When the ratio reaches 1 the stage advances and the mercenaries are released; a negative ratio
 * only releases them. stopFight either kills the boss, when hasNextStage is false, or sends it
 * walking its route again, and subclasses add static targets through searchStaticTarget and
 * breakStaticTarget.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace game{

  public class EnemyBoss : CEnemy
  {
    /// <summary>
    /// Title of the hover bubble in every stage.
    /// </summary>
    public string boss_name = "";
    //битва один на один
    public GameObject multi_marker = null;    //множество маркеров - для размещения наемников
    /// <summary>
    /// Warrior number n (counting from 0) after the first is moved to offset_points[n-1]; warriors
    /// past the end of the array keep their own position.
    /// </summary>
    public GameObject[] offset_points;        //точки размещения дополнительных наёмников
    public int need_res_count = 0;
    public AudioClip move_sound = null;
    /// <summary>
    /// Marker sprites found in the indicator instance; showMarker lights one per hire, and
    /// freeMercenaries hides them all.
    /// </summary>
    private SpriteRenderer[] markers = null;  //список супер-маркеров
    private UnityEngine.UI.Slider timing_slider = null;
    protected GameObject bubble_pos;    //позиция для пупыря
    /// <summary>
    /// Cap on mercenaries that clicks can hire in stage one; current_warrior_count counts the hires
    /// and stopFight resets it to zero.
    /// </summary>
    public int max_warrior_count = 1;
    private int current_warrior_count = 0;
    /// <summary>
    /// Object chosen by searchStaticTarget that the boss walks to and works at during custom
    /// movement; stopFight clears it when the boss goes back to its route.
    /// </summary>
    protected CUniversalObject static_target = null;
    private bool is_bubble_visible = false;
    /// <summary>
    /// Resource shown, as one unit, in the bubble from stage two on.
    /// </summary>
    public Sprite need_res_type = null;
    protected bool static_pause_enable = false;
    /// <summary>
    /// Warriors that have started fighting the boss, in arrival order; the weapon damage of the
    /// first one sets the step factor in considerPrice.
    /// </summary>
    private List<CWorker> warriors = new List<CWorker>();
    /// <summary>
    /// Supplies the stage-one price, the resource checked on each click and the progress ratio.
    /// </summary>
    private NeedStepByStep need_sbs = null;
    /// <summary>
    /// Starts at 1 and only nextBossStage raises it; stage 1 is the hiring phase, and later stages
    /// are fought one on one.
    /// </summary>
    protected int current_stage = 1;

    protected new void Start(){
      base.Start();
      need_sbs = GetComponent<NeedStepByStep>();
      //инициализация отображения битвы
      if (multi_marker) {
        // Replaces the prefab reference with a scene instance, so every later lookup (markers,
        // slider, bubble_pos, stage text) and the position updates in Update act on the copy.
        multi_marker = Instantiate (multi_marker);
        //индикаторы для установки наёмников
        GameObject marker_objects = CommonIncludes.getChildGameObject (multi_marker, "markers");
        // Inactive children are included, so hidden markers are found too; their order decides
        // which marker each hire index lights.
        markers = marker_objects.GetComponentsInChildren<SpriteRenderer> (true);

        //инициализация иконок
        GameObject icons = CommonIncludes.getChildGameObject (multi_marker, "stage1_icons");
        List<SpriteRenderer> icons_list = new List<SpriteRenderer> ();
        // Only sprites named "mid" become the step icons handed to NeedStepByStep.
        System.Array.ForEach (icons.GetComponentsInChildren<SpriteRenderer> (true), icon => {
          if(icon.name == "mid"){
            icons_list.Add (icon);
          }
        });
        if (GetComponent<NeedStepByStep>()) {
          GetComponent<NeedStepByStep> ().setIcons(icons_list);
        }

        //интицализация слайдера
        GameObject timing_object = CommonIncludes.getChildGameObject (multi_marker, "timing");
        timing_slider = timing_object.GetComponent<UnityEngine.UI.Slider>();
        bubble_pos = CommonIncludes.getChildGameObject(multi_marker, "bubble_pos");

        //инициализация индикатора стадий
        GameObject stage1_text = CommonIncludes.getChildGameObject(multi_marker, "stage1_text");
        Text stage1_text_ui = stage1_text.GetComponent<UnityEngine.UI.Text>();
        // The label starts at stage 1; nextBossStage rewrites it with the new stage number.
        stage1_text_ui.text = TextReplaceController.getTextWithParameter<int>("stageX", 1);

      }
    }

    /// <summary>
    /// Counts warriors already fighting, not the hires counted in current_warrior_count.
    /// </summary>
    public override int getActiveWarriorsCount(){
      return warriors.Count;
    }

    void OnMouseEnter(){
      // Hovering only matters when the indicator provided a bubble_pos; Update then redraws the
      // bubble every frame.
      if (bubble_pos) {
        is_bubble_visible = true;
      }
    }

    void OnMouseExit(){
      if (bubble_pos) {
        CLevelController.Instance.Bubble.hideBubble();
        is_bubble_visible = false;
      }
    }

    protected virtual void showBubble(){
      if (bubble_pos) {
        // Stage one shows the current step need from NeedStepByStep, and later stages show one
        // unit of need_res_type; both anchor at bubble_pos.
        if (current_stage == 1) {
          CLevelController.Instance.Bubble.ShowBubble (new BubbleInfo (
            boss_name,
            bubble_pos.transform.position,
            need_sbs.getCurrentNeed(),
            null,
            string.Empty,
            false), 0.25f);
        } else {
          CLevelController.Instance.Bubble.ShowBubble (new BubbleInfo (
            boss_name,
            bubble_pos.transform.position,
            new ResourceList (need_res_type,1),
            null,
            string.Empty,
            false), 0.25f);
        }
      }
    }

    void Update(){
      base.Update();
      //для отслеживания движения босса-диалогового окна
      if(multi_marker){
        // Keeps the indicator on the boss's x and y, at a fixed z of -7.5.
        multi_marker.transform.position = new Vector3(transform.position.x,transform.position.y,-7.5f);
      }

      if (is_bubble_visible)
      {
        // The bubble is rebuilt and moved every frame while hovered, so it follows the moving
        // boss.
        showBubble();
        CLevelController.Instance.Bubble.updatePosition(bubble_pos.transform.position);
      }
    }

    protected override void scary(){
      List<CWorker> workers_in_zone = CUnitController.Instance.getWorkersInZone (radar_zone.bounds, false);
      foreach (CWorker v in workers_in_zone) {
        //в режиме мульти-боя обычным файтерам мутно, они бегут только к статичным видимым целям
        if (!static_pause_enable && !isMoving) {
          v.tryToScare (this);
        } else {
          v.ScareMe (this);
        }
      }
    }

    //тык на босса
    protected void OnMouseUp(){
      if(!isAlive() || !isVisible()) return;
      CLevelController.Instance.block_object_click = true;
      //стадия 1: босс за определенноую цену берет контроль над ограниченным количеством наёмников
      if(current_stage == 1){
        // When the hire cap is reached the click is dropped and click blocking is released again.
        if(current_warrior_count >= max_warrior_count)
        {
          CLevelController.Instance.block_object_click = false;
          return;
        }
        List<CWorker> mercenaries = CUnitController.Instance.getAllWarkersByType (E_PEOPLE_TYPE.E_MERCENARY);
        // Stops when there are no more mercenaries than hires, or when every mercenary already
        // targets this boss; with 2 mercenaries and 2 hires it returns here.
        if (mercenaries.Count <= current_warrior_count || mercenaries.TrueForAll (v => v.GetComponent<FightingWeapon>().target_enemy == this)) {
          return;
        }

        //проверяем баланс
        if (!CLevelController.Instance.EnoughResource (need_sbs.Resource, 1)) {
          return;
        }
        // The marker is lit before the count rises, so hire 0 lights markers[0] and hire 1 lights
        // markers[1].
        showMarker();
        current_warrior_count++;
        //добавить наëмника
        List<CWorker> busyWorkers = new List<CWorker>();
        CWorker w = null;
        // Takes the first idle mercenary not yet on this boss; busy ones are kept as a fallback,
        // and the first busy one is used if none is idle.
        foreach (CWorker v in mercenaries) {
          if (v.GetComponent<FightingWeapon>().target_enemy != this) {
            if (v.getTarget () != null) {
              //если занят - запомнить как запасного и искать дальше
              busyWorkers.Add (v);
              continue;
            }else{
              //иначе - свободный наёмник найден
              w = v;
              break;
            }
          }
        }
        if (w == null) {
          w = busyWorkers [0];
        }
        // Detaches the chosen mercenary from its current target and fight before aiming its weapon
        // at the boss.
        CUnitController.Instance.removeWorkerTarget (w.getTarget (), w);
        w.GetComponent<FightingWeapon>().stopFight("StopFight");
        w.GetComponent<FightingWeapon>().addTargetEnemy(this);
      }
    }

    protected void showMarker(){
      // Lights the marker for the current hire index; indexes past the marker array are skipped.
      if (markers != null && markers.Length > current_warrior_count) {
        markers [current_warrior_count].gameObject.SetActive(true);
      }
    }

    IEnumerator considerPrice(){
      float work_ratio = 0f;
      while (work_ratio < 1f) {
        yield return new WaitForSeconds (0.25f);
        // The factor is 2 when the first warrior's weapon damage is exactly 1000 and 1 otherwise,
        // and getNextStep also receives the warrior count.
        int factor = warriors[0].GetComponent<FightingWeapon> ().damage == 1000? 2:1;
        work_ratio = need_sbs.getNextStep(warriors.Count, factor);
        // A negative ratio frees all mercenaries and ends without advancing; a ratio of 1 or more
        // leaves the loop and calls nextBossStage.
        if (work_ratio < 0) {
          freeMercenaries ();
          yield break;
        }
        if (timing_slider) {
          // The slider runs backwards from full: ratio 0.25 gives 0.75, and ratio 1 gives 0.
          timing_slider.value = Mathf.Lerp (1f, 0f, work_ratio);
        }
      }
      //если успешно - двигаемся дальше
      nextBossStage();
    }

    protected virtual void nextBossStage(){
      // Leaving stage one frees the mercenaries and hides the timer; each call then raises the
      // stage and relabels it, e.g. from 1 to "stageX" with 2.
      if (current_stage == 1) {
        freeMercenaries ();
        timing_slider.gameObject.SetActive (false);
      }
      current_stage++;
      GameObject stage1_text = CommonIncludes.getChildGameObject(multi_marker, "stage1_text");
      Text stage1_text_ui = stage1_text.GetComponent<UnityEngine.UI.Text>();
      stage1_text_ui.text = TextReplaceController.getTextWithParameter<int>("stageX", current_stage);
    }

    protected void freeMercenaries(){
      // Stops each warrior's fight, empties the list and hides every marker; current_warrior_count
      // is reset in stopFight, not here.
      warriors.ForEach (w => w.GetComponent<FightingWeapon>().stopFight("StopFight"));
      warriors.Clear ();
      Array.ForEach (markers, m => m.gameObject.SetActive (false));
    }

    public override void startFight(CWorker warrior){
      // Each arrival switches to the fight trigger, clears static pause and halts movement.
      StateMashine.SetTrigger (trigerFight);
      static_pause_enable = false;
      pauseMove (true);
      if (current_stage == 1) {
        if (warriors.Count == 0) {
          //начинаем таймер
          nextDirection (warrior.transform.position);
          StartCoroutine (considerPrice ());
        }else if(warriors.Count <= offset_points.Length){
          // The count is read before the Add below, so the second warrior (Count 1) takes
          // offset_points[0].
          warrior.setCurrentPosition(offset_points[warriors.Count-1].transform.position);
        }
      } else {
        //поворот в сторону бойца
        nextDirection (warrior.transform.position);
        // After stage one, radar and click zones are turned off so no other engagement starts;
        // stopFight turns them back on.
        radar_zone.enabled = false;
        click_zone.enabled = false;
      }
      setTarget ();
      warriors.Add (warrior);
    }

    public override void stopFight(CWorker warrior = null){
      //сбрасываем счётчик нанятых наёмников
      current_warrior_count = 0;
      // Hires are reset first, then the call is ignored while the boss is moving.
      if (isMoving) {
        return;
      }
      //если следующей стадии нет - босс погибает
      if(!hasNextStage ()){
        // Without a next stage the boss is finished through HitEnemy with negative damage.
        multi_marker.SetActive (false);
        HitEnemy (-1f);
        return;
      }
      radar_zone.enabled = true;
      click_zone.enabled = true;
      fight_enable = false;
      pauseMove (false);
      StateMashine.SetTrigger (trigerGo);
      static_target = null;
      // Restarts the route from its first position, with the move sound.
      moveIndex = 0;
      moveTo (movePositions [0]);
      CSoundManager.StartSound(this, audioSource, move_sound,0);
    }

    protected virtual bool hasNextStage(){
      // The base boss always has another stage; an override returning false lets stopFight kill
      // it.
      return true;
    }

    public override void HitEnemy(float damage = 1f)	{
      // Dead, hidden or already dying bosses ignore hits.
      if (current_HP <= 0 || !isVisible () ||
        StateMashine.GetCurrentAnimatorStateInfo (0).fullPathHash == stateDie)
      {
        return;
      }

      // Non-negative damage does nothing; only a negative value kills the boss outright.
      if(damage >= 0){
        return;
      }
      if (always_visible_marker) {
        always_visible_marker.SetActive (false);
      }
      pauseMove(true);
      StateMashine.SetTrigger (trigerDead);

      //враг убит - показываем анимацию смерти и пропадаем
      CInGameAwards.Instance.addProgress("enemy_kill",1);
      CSoundManager.StartSound(this, audioSource, kill_enemy, 0.0f);
      if(gameObject.GetComponent<SpriteRenderer>()){
        // Adds the boss's own sprite once through AddHidenResources.
        CLevelController.Instance.AddHidenResources(gameObject.GetComponent<SpriteRenderer>().sprite,1);
      }
      StartCoroutine(destroyEnemy());
      radar_zone.enabled = false;
      click_zone.enabled = false;
    }

    override protected IEnumerator destroyEnemy(){
      print ("enemy destroy");
      // Hides the indicator and smoke, waits 2 s, disables StateMashine, enables the Animator and
      // plays "death" from its start; after 7 s more it hides, unregisters and deactivates the
      // boss.
      multi_marker.SetActive (false);
      CommonIncludes.getChildGameObject (gameObject, "regular_smog").SetActive (false);
      yield return new WaitForSeconds (2f);
      StateMashine.enabled = false;
      gameObject.GetComponent<Animator>().enabled = true;
      gameObject.GetComponent<Animator> ().Play ("death", -1, 0f);
      yield return new WaitForSeconds (7f);
      StateMashine.SetTrigger (trigerStop);
      setVisible (false);
      CEnemyController.Instance.destroyEnemy (this);
      gameObject.SetActive (false);
    }

    virtual protected CUniversalObject searchStaticTarget(){
      // The base returns null, so without an override Arrived and enableCustomMove fall back to
      // the normal route.
      return null;
    }

    //ждет окончания времени работы или проигрыша
    virtual protected IEnumerator breakStaticTarget(){
      // The base coroutine ends at once; overrides decide when work at the static target ends.
      yield break;
    }

    protected override void Arrived(){
      // With custom movement, reaching a known static target starts work; otherwise the boss
      // searches for one and walks to the first child waypoint of its place, or falls back to the
      // base arrival.
      if (!custom_enemy_move) {
        base.Arrived ();
      }else if(static_target){
        //запуск режима работы
        StateMashine.SetTrigger (trigerFight);
        // The turn goes through doAfterSeconds with a zero delay rather than being called
        // directly.
        StartCoroutine (CommonIncludes.doAfterSeconds (0f, () => {
          //поворот в сторону объекта
          nextDirection (static_target.transform.position);
        }));
        StartCoroutine (breakStaticTarget ());
      }else{
        static_target = searchStaticTarget ();
        if (static_target) {
          //далее идем к манекену
          moveTo (CWaypoins.Instance.points[static_target.getPlacePos()].childs[0].point_number);
          CSoundManager.StartSound(this, audioSource, move_sound,0);
        } else {
          base.Arrived ();
        }
      }
    }

    protected override bool enableCustomMove(){
      // Returns true only when a static target was found and movement toward it has begun.
      static_target = searchStaticTarget ();
      if (static_target) {
        //далее идем к манекену
        moveTo (CWaypoins.Instance.points[static_target.getPlacePos()].childs[0].point_number);
        CSoundManager.StartSound(this, audioSource, move_sound,0);
        return true;
      }
      return false;
    }
  }

}
