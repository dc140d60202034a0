/*
 * A breakable block whose hit points depend on the stage. Each OnEnable resets hp, works out the
 * splash and ghost damage from ball levels 19 and 20, and one frame later posts
 * CREATE_BLOCK_HP_TEXT with its position. SetText then attaches the label, and HitBlock and
 * SetColor write to it. Ball collisions, ghost passes while in trigger mode and splash triggers
 * all lower hp through HitBlock. At 0 it posts BREAK_BLOCK and BLOCK_BREAK_PARTICLE and hides both
 * the block and its label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZennoVia.EnumList;

public class O_Block : MonoBehaviour {

	public bool isBoss;
	public int tmp;

	private Transform trans;
	/// <summary>
	/// Position the shake is reset to, so that repeated hits do not leave the block drifting.
	/// </summary>
	private Vector3 firstLocalPos;

	private int ghostDamage;
	private int splashDamage;

	private Collider2D coll;
	private SpriteRenderer spriteRenderer;

	private int fullHp;
	public int hp;
	private Text hpText;

	void Awake(){

		// This inspector value is replaced in OnEnable, which runs right after Awake.
		fullHp = hp;
		trans = transform;
		firstLocalPos = trans.localPosition;

		InitEventListener ();

		coll = GetComponent<Collider2D> ();

		spriteRenderer = GetComponent<SpriteRenderer> ();

	}

	IEnumerator Start(){
		yield return null;
	}

	public void OnEnable(){

		// On stages that are a multiple of bossMapUnit, boss blocks and small blocks take
		// different multipliers; on other stages hp equals the stage, for example 7 on stage 7.
		if (M_GameManager.Instance.nowStage % VarList.bossMapUnit == 0 && isBoss) {
			hp = M_GameManager.Instance.nowStage * VarList.bossMapBlockHpMulti;
			
		} else if (M_GameManager.Instance.nowStage % VarList.bossMapUnit == 0) {
			hp = M_GameManager.Instance.nowStage * VarList.bossMapSmallBlockHpMulti;

		} else {
			hp = M_GameManager.Instance.nowStage;
		}

		// fullHp is the reference SetColor compares against as hp falls.
		fullHp = hp;

		StartCoroutine (Enable ());

		var tmpDataMgr = M_DataManager.Instance;
		splashDamage = tmpDataMgr.dbUser.ballInfo [19].beginDamage;

		// Levels above 1 add riseDamage per extra level, for example begin 5, rise 2, level 3
		// gives 5 + 2 × 2 = 9. Level 1 or 0 gives zero or less, which the check skips.
		var splashRiseDamage = tmpDataMgr.dbUser.ballInfo [19].riseDamage * (tmpDataMgr.dbUser.ballLevel [19] - 1);
		if (splashRiseDamage > 0) {
			splashDamage += splashRiseDamage;
		}

		ghostDamage = tmpDataMgr.dbUser.ballInfo [20].beginDamage;

		var ghostRiseDamage = tmpDataMgr.dbUser.ballInfo [20].riseDamage * (tmpDataMgr.dbUser.ballLevel [20] - 1);
		if (ghostRiseDamage > 0) {
			ghostDamage += ghostRiseDamage;
		}
	}

	/// <summary>
	/// Waits one frame after enabling before asking for the hp label.
	/// </summary>
	public IEnumerator Enable(){
		yield return null;

		CreateBlock ();
	}

	private void InitEventListener(){

		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.INIT_STAGE_HP, OnEvent);
		M_EventManager.Instance.AddListener (EnumList.EVENT_TYPE.BLOCK_TRIGGER_CONTROL, OnEvent);

	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
		case EVENT_TYPE.INIT_STAGE_HP:
			OnInitStageHp ((O_GameFlow)sender);
			break;
		case EVENT_TYPE.BLOCK_TRIGGER_CONTROL:
			OnBlockTriggerControl ((bool)param);
			break;
		default:
			break;
		}
	}

	void OnBlockTriggerControl(bool param){
		
		if(gameObject.activeSelf){
			coll.isTrigger = param;
		}
	}

	void OnInitStageHp(O_GameFlow sender){
		if (gameObject.activeSelf) {
			// Only active blocks add themselves to the sender's list.
			sender.InitAllBlockList (trans);
		}
	}

	private void CreateBlock(){
		M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.CREATE_BLOCK_HP_TEXT, this, transform.position);
	}

	/// <summary>
	/// Must run before any hit, because SetColor and HitBlock dereference hpText.
	/// </summary>
	public void SetText(Text tmpHpText){

		hpText = tmpHpText;

		// Abs keeps the label unmirrored when the block's scale is negative.
		hpText.transform.localScale = new Vector3 (Mathf.Abs (trans.transform.localScale.x), Mathf.Abs (trans.transform.localScale.y), 1);

		hpText.text = hp.ToString();

		SetColor ();
	}
	private void SetColor(){
		var tmpColor = VarList.GetBlockColor (hp, fullHp);
	
		hpText.color = tmpColor;
		spriteRenderer.color = tmpColor;
	}

	public void HitBlock(int param){

		M_SoundManager.Instance.brickHit.Play ();

		// For example, hp 3 hit for 5 reaches -2, breaks the block, and is clamped to 0 so the
		// label reads 0.
		hp -= param;

		if (hp <= 0) {
			
			M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.BREAK_BLOCK, this, trans);
			coll.enabled = false;
			gameObject.SetActive (false);
			hpText.gameObject.SetActive (false);
			M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.BLOCK_BREAK_PARTICLE, this, transform.position);
			hp = 0;

		}

		hpText.text = hp.ToString();		
		SetColor ();
	
	}

	public void OnCollisionEnter2D(Collision2D col){
		if (col.collider.tag.Equals ("PlayerBall")) {

			// Killing the running shake and snapping back keeps repeated hits from shaking from an
			// offset position.
			trans.DOKill ();

			trans.localPosition = firstLocalPos;
			trans.DOShakePosition (0.06f, 0.2f, 10, 45, false, true);

			// A ball on layer 13 posts CREATE_SPLASH at its own position in place of dealing its
			// ballDamage here.
			if (col.gameObject.layer == 13) {
				M_EventManager.Instance.PostNotification (EnumList.EVENT_TYPE.CREATE_SPLASH, this, col.transform.position);
			} else {
				var tmpDamage = col.gameObject.GetComponent<O_Ball> ().ballDamage;
				HitBlock (tmpDamage);
			}

		}
	}

	public void OnTriggerEnter2D(Collider2D col){

		if (col.tag.Equals ("PlayerBall")) {

			// Trigger contact with a PlayerBall only happens after BLOCK_TRIGGER_CONTROL set
			// isTrigger, and it deals ghostDamage.
			HitBlock (ghostDamage);

		}

		else if (col.tag.Equals ("Splash")) {

			HitBlock (splashDamage);

		}



	}

}
