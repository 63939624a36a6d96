/*
 * Binds a battle unit to a Lua script: it loads a Lua file into the unit's own LuaState, takes the
 * table named by luaClass, and caches that table's hook functions. Most event methods call a C#
 * virtual hook first (the underscore-prefixed empty methods, for subclasses) and then the Lua
 * function of the same name. The first Lua return value replaces the C# result in doSearchTarget,
 * onHurt and costLan. Timed Lua callbacks run through one coroutine per function name; callbacks
 * that come due while paused are queued and run by regain. init must run before trigger or path
 * events arrive, since _init wires those callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Toolkit;


using UnityEngine;
using LuaInterface;

public class SUnit4Lua : SUnit
{
	/// <summary>
	/// Set from the isControlledPlayer argument of both init overloads that take it.
	/// </summary>
	public bool isLeader = false;
	public GameObject shadow;
	public GameObject shadow2;
	/// <summary>
	/// Replaced by the caller's table in init(Hashtable, ...), or by a new empty Hashtable in
	/// init(gid, star, lev, isOffense).
	/// </summary>
	public Hashtable data = new Hashtable();
	public Hashtable finalData = new Hashtable();
	public SRoleAction roleAction;
	private MyTween _tween;
	public MyTween tween
	{
		get
		{
			// The GetComponent result is not stored, so every read repeats the lookup while _tween
			// is null.
			return _tween == null ? base.gameObject.GetComponent<MyTween>() : _tween;
		}
	}

	public SAIPath aiPath;

	public SRoleTrigger roleTrigger;

	private Rigidbody _rigidbody;
	/// <summary>
	/// Hides the inherited Component.rigidbody; each read refreshes _rigidbody from the GameObject.
	/// </summary>
	public new Rigidbody rigidbody
	{
		get
		{
			_rigidbody = base.gameObject.rigidbody;
			return _rigidbody;
		}
	}
	public Transform center;
	public SShadow mShadow;
	public SRoleForward forward;
	public Transform back;
	public Transform handRight;
	public Transform handLeft;

	[HideInInspector]
	public bool isBoss = false;
	[HideInInspector]
	public bool isTower = false;

	public Transform[] tr4Levs;

	public CLEjector ejector;

	/// <summary>
	/// Set by setInvincible and cleared by unInvincible and clean. While true, onHurt, onHurtHP and
	/// onHurtFinish return without calling any hook.
	/// </summary>
	private bool isInvincible = false;

	private bool _isMoving = false;
	public bool isMoving
	{
		set
		{
			_isMoving = value;
		}
		get
		{
			return _isMoving;
		}
	}

	private int _hurtTimes = 0;
	/// <summary>
	/// Counts onHurt calls made while the unit is alive; clean resets it to 0.
	/// </summary>
	public int hurtTimes
	{
		set
		{
			_hurtTimes = value;
		}
		get
		{
			return _hurtTimes;
		}
	}

	/// <summary>
	/// Relative to PathCfg.persistentDataPath; null or empty means setLua loads no script.
	/// </summary>
	public string luaPath;
	/// <summary>
	/// Name of the Lua global whose table supplies every hook looked up through getLuaFunc.
	/// </summary>
	public string luaClass = "clMonster";

	public string speciProcLua;
	public string speciProcModule = string.Empty;
	private LuaState _lua;

	/// <summary>
	/// Hook references filled by setLua; a null entry means the table lacks that function, and the
	/// matching method runs only its C# part.
	/// </summary>
	private LuaFunction lfInit;
	private LuaFunction lfInit2;
	private LuaFunction lfdoSearchTarget;
	private LuaFunction lfonBeTarget;
	private LuaFunction lfonRelaseTarget;
	private LuaFunction lfdoAttack;
	private LuaFunction lfonHurt;
	private LuaFunction lfonHurtHP;
	private LuaFunction lfonHurtFinish;
	private LuaFunction lfonDead;
	private LuaFunction lfIamDead;
	private LuaFunction lfOnClick;
	private LuaFunction lfOnPress;
	private LuaFunction lfOnDrag;
	private LuaFunction lfClean;
	private LuaFunction lfOnMove;
	private LuaFunction lfOnArrive;
	private LuaFunction lfPause;
	private LuaFunction lfRegain;
	private LuaFunction lfonHurtDamage;
	private LuaFunction lfonCompletePath;
	private LuaFunction lfonEnemyEnter;
	private LuaFunction lfonEnemyExit;
	private LuaFunction lfonEnemyStay;
	private LuaFunction lfonSomeObsStay;
	private LuaFunction lfsetAction;
	private LuaFunction lfonSomeOneDead;
	private LuaFunction lfplaySkill;
	private LuaFunction lfmoveForward;
	private LuaFunction lfplayAttack;
	private LuaFunction lfdodge;
	private LuaFunction lfcostLan;
	private LuaFunction lffallBack;
	private LuaFunction lfplayAction;
	private LuaFunction lfeventDelegate;
	private LuaFunction lfdizzy;
	/// <summary>
	/// Maps a Lua function name to the Coroutine started by invoke4Lua. The entry is removed when
	/// the callback fires or is cancelled.
	/// </summary>
	private Hashtable coroutineMap = new Hashtable();
	/// <summary>
	/// Lookup cache for getLuaFunc, cleared whenever setLua builds a new state.
	/// </summary>
	private Dictionary<string, LuaFunction> luaFuncMap = new Dictionary<string, LuaFunction>();

	/// <summary>
	/// LuaFunctions whose delay ended while isPause was true; regain dequeues and calls them.
	/// </summary>
	private Queue invokeFuncs = new Queue();
	public LuaState lua
	{
		get
		{
			// Lazy load: the first read of lua runs setLua, so reading the property can execute
			// the script.
			if (_lua == null)
			{
				setLua();
			}
			return _lua;
		}
	}

	
	/// <summary>
	/// Always replaces _lua and clears the cache, even when luaPath is empty. On that early return,
	/// luaTable and the cached hook fields keep whatever values they had.
	/// </summary>
	public void setLua()
	{
		luaFuncMap.Clear();
		_lua = new LuaState();
		if (string.IsNullOrEmpty(luaPath))
		{
			return;
		}
		
		Utl.doLua(_lua, PathCfg.persistentDataPath + "/" + this.luaPath);
		if (_lua != null)
		{
			// A missing global casts to null. A global that is not a table throws
			// InvalidCastException.
			luaTable = (LuaTable)_lua[luaClass];
		}
		else
		{
			luaTable = null;
		}

		// The hook fields are refreshed only when a table was found.
		if (luaTable != null)
		{
			lfInit = getLuaFunc("init");
			lfInit2 = getLuaFunc("init2");
			lfdoSearchTarget = getLuaFunc("doSearchTarget");
			lfonBeTarget = getLuaFunc("onBeTarget");
			lfonRelaseTarget = getLuaFunc("onRelaseTarget");
			lfdoAttack = getLuaFunc("doAttack");
			lfonHurt = getLuaFunc("onHurt");
			lfonHurtHP = getLuaFunc("onHurtHP");
			lfonHurtFinish = getLuaFunc("onHurtFinish");
			lfonDead = getLuaFunc("onDead");
			lfIamDead = getLuaFunc("IamDead");
			lfOnClick = getLuaFunc("OnClick");
			lfOnPress = getLuaFunc("OnPress");
			lfOnDrag = getLuaFunc("OnDrag");
			lfClean = getLuaFunc("clean");
			lfOnMove = getLuaFunc("onMove");
			lfOnArrive = getLuaFunc("onArrive");
			lfPause = getLuaFunc("pause");
			lfRegain = getLuaFunc("regain");
			lfonHurtDamage = getLuaFunc("onHurtDamage");
			lfonCompletePath = getLuaFunc("onCompletePath");
			lfonEnemyEnter = getLuaFunc("onEnemyEnter");
			lfonEnemyExit = getLuaFunc("onEnemyExit");
			lfonEnemyStay = getLuaFunc("onEnemyStay");
			lfonSomeObsStay = getLuaFunc("onSomeObsStay");
			lfsetAction = getLuaFunc("setAction");
			lfonSomeOneDead = getLuaFunc("onSomeOneDead");
			lfplaySkill = getLuaFunc("playSkill");
			lfmoveForward = getLuaFunc("moveForward");
			lfplayAttack = getLuaFunc("playAttack");
			lfdodge = getLuaFunc("dodge");
			lfcostLan = getLuaFunc("costLan");
			lffallBack = getLuaFunc("fallBack");
			lfplayAction = getLuaFunc("playAction");
			lfeventDelegate = getLuaFunc("eventDelegate");
			lfdizzy = getLuaFunc("dizzy");

		}
	}

	/// <summary>
	/// Each lookup result is discarded, so these calls only pre-fill luaFuncMap.
	/// </summary>
	public virtual void initLua()
	{
		getLuaFunc("resetCanPlaySkill");
		getLuaFunc("enrichBlood");
		getLuaFunc("enrichLan");
	}

	public LuaTable luaTable
	{
		set
		{
			_luaTable = value;
		}
		get
		{
			return _luaTable;
		}
	}

	private LuaTable _luaTable;
	/// <summary>
	/// Order: base.init, then _init, then Lua init2(gameObject, data). The Lua init hook is not
	/// called on this path.
	/// </summary>
	public void init(Hashtable data, bool isOffense, bool isControlledPlayer)
	{
		this.data = data;
		this.isLeader = isControlledPlayer;	
		
		// Reading lua here loads the script on first use.
		if (lua == null)
		{
			setLua();
		}
		// data must hold byte arrays under "gid" and "lev", decoded with NumEx.bio2Int; star is
		// fixed at 0.
		int gid = NumEx.bio2Int((byte[])data["gid"]);
		int star = 0;
		int lev = NumEx.bio2Int((byte[])data["lev"]);

		base.init(gid, star, lev, isOffense);
		
		_init(new object[] { data, isOffense });
		if (lfInit2 != null)
		{
			lfInit2.Call(new object[] { this.gameObject, data });
		}
	}

	/// <summary>
	/// Sets isLeader and then delegates to the four-argument override below.
	/// </summary>
	public void init(int gid, int star, int lev, bool isOffense, bool isControlledPlayer)
	{
		this.isLeader = isControlledPlayer;
		this.init(gid, star, lev, isOffense);
	}
	/// <summary>
	/// Resets data to an empty table. Lua init receives gid, star and lev re-encoded with
	/// NumEx.int2Bio.
	/// </summary>
	override public void init(int gid, int star, int lev, bool isOffense)
	{
		if (lua == null)
		{
			setLua();
		}
		data = new Hashtable();
		base.init(gid, star, lev, isOffense);
		_init(new object[] { gid, star, lev, isOffense });
		if (lfInit != null)
		{
			lfInit.Call(new object[] { this.gameObject, NumEx.int2Bio(gid), NumEx.int2Bio(star), NumEx.int2Bio(lev) });
		}
	}

	/// <summary>
	/// roleTrigger, forward, mShadow and center must be assigned, or this throws. aiPath alone is
	/// optional.
	/// </summary>
	public  virtual void _init(params object[] paras)
	{
		
		// Drops any moveTo callback left from the unit's previous use.
		onFinishMovetoCallback = null;
		roleTrigger.init(onSomeoneEnter, onSomeoneStay, onSomeoneExit);
		if (aiPath != null)
		{
			aiPath.init(onCompletePath, onMove, onArrive);
		}
		
		forward.init(null, null, null);
		mShadow.center = center;
		
		// Runs after center is assigned, so the shadow is placed relative to the current center.
		mShadow.setPos();
	}

	/// <summary>
	/// objs[0] must be a Collider. Only living units of the opposite side reach the hooks.
	/// </summary>
	public void onSomeoneEnter(params object[] objs)
	{
		Collider collider = (Collider)objs[0];
		SUnit4Lua unit = collider.transform.GetComponentInParent<SUnit4Lua>();
		// unit.isOffense == !isOffense means opposite sides: offense true against false passes,
		// two units with offense true do not.
		if (unit != null && (unit.isOffense == !isOffense) && unit.isDead == false)
		{
			
			_onEnemyEnter(unit);
			if (lfonEnemyEnter != null)
			{
				
				lfonEnemyEnter.Call(new object[] { unit });
			}
		}
	}

	public virtual void _onEnemyEnter(SUnit4Lua unit)
	{
	}

	/// <summary>
	/// Unlike enter, this passes every collider to _onSomeoneStay and filters the Lua hook neither
	/// by side nor by death.
	/// </summary>
	public void onSomeoneStay(params object[] objs)
	{
		Collider collider = (Collider)objs[0];
		_onSomeoneStay(collider);
		SUnit4Lua unit = collider.transform.GetComponentInParent<SUnit4Lua>();
		if (unit == null)
		{
			// A collider on layer 9 with no SUnit4Lua parent goes to onSomeObsStay instead of
			// onEnemyStay.
			if (collider.gameObject.layer == 9)
			{
				if (lfonSomeObsStay != null)
				{
					lfonSomeObsStay.Call(new object[] { collider });
				}
			}
			return;
		}
		if (lfonEnemyStay != null)
		{
			lfonEnemyStay.Call(new object[] { unit });
		}
	}

	public virtual void _onSomeoneStay(Collider collider)
	{
	}

	/// <summary>
	/// Opposite side only; dead units still trigger the exit hooks.
	/// </summary>
	public void onSomeoneExit(params object[] objs)
	{
		Collider collider = (Collider)objs[0];
		SUnit4Lua unit = collider.transform.GetComponentInParent<SUnit4Lua>();
		if (unit == null)
		{
			return;
		}
		if (unit.isOffense == !isOffense)
		{
			
			_onEnemyExit(unit);
			if (lfonEnemyExit != null)
			{
				
				lfonEnemyExit.Call(new object[] { unit });
			}
		}
	}
	public virtual void _onEnemyExit(SUnit4Lua unit)
	{
	}

	

	/// <summary>
	/// Registered with aiPath in _init; C# hook first, then Lua with the same argument.
	/// </summary>
	public void onCompletePath(object p)
	{
		_onCompletePath(p);
		if (lfonCompletePath != null)
		{
			lfonCompletePath.Call(new object[] { p });
		}
	}

	public virtual void _onCompletePath(object p)
	{
	}

	public void onMove(object obj)
	{
		_onMove(obj);
		if (lfOnMove != null)
		{
			lfOnMove.Call(new object[] { obj });
		}
	}
	public virtual void _onMove(object obj)
	{
		
	}

	/// <summary>
	/// Holds either a LuaFunction or a Callback, set by moveTo and cleared by _init and clean.
	/// </summary>
	private object onFinishMovetoCallback = null;
	public void onArrive(object obj)
	{
		
		// Fires before the arrive hooks and is not cleared afterwards, so it runs again on each
		// later arrival until replaced.
		if (onFinishMovetoCallback != null)
		{
			// Exact type comparison, so subclasses and other delegate types are silently skipped.
			if (onFinishMovetoCallback.GetType() == typeof(LuaFunction))
			{
				((LuaFunction)onFinishMovetoCallback).Call(new object[] { this });
			}
			else if (onFinishMovetoCallback.GetType() == typeof(Callback))
			{
				((Callback)onFinishMovetoCallback).Invoke(new object[] { this });
			}
		}
		_onArrive(obj);
		if (lfOnArrive != null)
		{
			lfOnArrive.Call(new object[] { obj });
		}
	}

	public virtual void _onArrive(object obj)
	{
	}

	/// <summary>
	/// Returns null once the battle has ended.
	/// </summary>
	public override SUnit doSearchTarget()
	{
		if (CLBattle.self.isEndBattle)
		{
			return null;
		}
		// The C# result is the fallback. A Lua first return value replaces it, and an exception or
		// a failed SUnit cast leaves it in place.
		SUnit unit = _doSearchTarget();
		// 发给lua,不管唯一与否，都要发过去执行
		if (lfdoSearchTarget != null)
		{
			try
			{
				object[] result = lfdoSearchTarget.Call(new object[] { });
				if (result != null && result.Length > 0)
				{
					unit = (SUnit)result[0];
				}
				
			}
			catch (Exception e)
			{
				string msg = "call err:doSearchTarget";
				NAlertTxt.add(msg + e, Color.red);
				Debug.LogError(msg);
				Debug.LogError(e);
			}

		}
		return unit;
		
	}

	public virtual SUnit _doSearchTarget()
	{
		return null;
	}

	public override void onBeTarget(SUnit unit)
	{
		_onBeTarget(unit);
		if (lfonBeTarget != null)
		{
			lfonBeTarget.Call(new object[] { unit });
		}
	}

	public virtual void _onBeTarget(SUnit unit)
	{		
	}

	public override void onRelaseTarget(SUnit unit)
	{
		_onRelaseTarget(unit);
		if (lfonRelaseTarget != null)
		{
			lfonRelaseTarget.Call(new object[] { unit });
		}
	}

	public virtual void _onRelaseTarget(SUnit unit)
	{
	}

	/// <summary>
	/// Lua errors are caught and reported with the unit's name, so the attack flow continues.
	/// </summary>
	public override void doAttack()
	{
		if (CLBattle.self.isEndBattle)
		{
			return;
		}
		_doAttack();
		try {
			if (lfdoAttack != null) {
				lfdoAttack.Call (new object[] { });
			}
		} catch (Exception e) {
			string m = "call err:doAttack" + "=="+base.name;
			NAlertTxt.add(m, Color.red);
			Debug.LogError (m);
			Debug.LogError (e);
		}
	}

	public virtual void _doAttack()
	{
	}
	
	/// <summary>
	/// The hurt amount is ignored; this forwards with sub-index 0 and both fall flags false.
	/// </summary>
	public override bool onHurt(int hurt, object skillAttr,SUnit attacker = null)
	{
        if (this.isInvincible)
        {
            return false;
        }
		return this.onHurt(skillAttr, 0, false, false,attacker);
	}

	/// <summary>
	/// A Lua result replaces the C# result. A nil first value makes the bool cast throw, which is
	/// caught, so the C# value is kept.
	/// </summary>
	public bool onHurt(object skillAttr, int skillSubIndex, bool needFall, bool needFallBack, SUnit attacker = null)
	{
		if (this.isInvincible)
		{
			return false;
		}

		if (!isDead)
		{
			hurtTimes++;
		}

		// skillAttr must be a Hashtable or null; any other type throws here, outside the try
		// block.
		bool result = _onHurt((Hashtable)skillAttr, skillSubIndex, needFall, needFallBack,attacker);
		if (lfonHurt != null)
		{
			try
			{
				object[] luaResult = lfonHurt.Call(new object[] { skillAttr, skillSubIndex, needFall, needFallBack, attacker });
				if (luaResult != null && luaResult.Length > 0)
				{
					
					result = (bool)luaResult[0];
				}
			}
			catch (Exception e)
			{
				string m = "call err:onHurt ,,skillAttr=[" + skillAttr + "]";
				NAlertTxt.add(m, Color.red);
				Debug.LogError (m);
				Debug.LogError (e);
			}
		}
		
		return result;
	}

	public virtual bool _onHurt(Hashtable skillAttr, int skillSubIndex, bool needFall, bool needFallBack,SUnit attacker = null)
	{
        if (this.isInvincible)
        {
            return false;
        }
		return false;
	}

	/// <summary>
	/// Unlike onHurtHP, this does not check isInvincible.
	/// </summary>
	public void onHurtDamage(int v, object skillAttr)
	{
		_onHurtDamage(v, skillAttr);
		try {
			if (lfonHurtDamage != null) {
				lfonHurtDamage.Call (new object[] {
						v,
						skillAttr
					});
			}
		} catch (Exception e) {
			string m = "call err:onHurtHP ,hurt==" + v + ",skillAttr=[" + skillAttr + "]";
			NAlertTxt.add (m, Color.red);
			Debug.LogError (m);
			Debug.LogError (e);
		}
	}

	public virtual void _onHurtDamage(int v, object skillAttr)
	{
	}
	
	public override void onHurtHP(int hurt, object skillAttr)
	{
		if (this.isInvincible)
		{
			return;
		}
		_onHurtHP(hurt, skillAttr);
		try
		{
			if (lfonHurtHP != null)
			{
				
				lfonHurtHP.Call(new object[] { hurt, skillAttr });
			}	
		}
		catch (Exception e)
		{
			string m = "call err:onHurtHP ,hurt==" + hurt+",skillAttr=[" + skillAttr + "]=="+gameObject.name;
			NAlertTxt.add(m, Color.red);
			Debug.LogError (m);
			Debug.LogError (e);
		}
	}

	public virtual void _onHurtHP(int hurt, object skillAttr)
	{
	}

	
	public override void onHurtFinish(object skillAttr, SUnit attacker)
	{
		if (this.isInvincible)
		{
			return;
		}
		_onHurtFinish(skillAttr, attacker);
		try
		{
			if (lfonHurtFinish != null)
			{
				
				lfonHurtFinish.Call(new object[] { skillAttr,attacker });
			}
		}
		catch (Exception e)
		{
			string m = "call err:onHurtFinish ,skillAttr=="+skillAttr+",attacker=[" + attacker + "]";
			NAlertTxt.add(m, Color.red);
			Debug.LogError (m);
			Debug.LogError (e);
		}
	}
	public virtual void _onHurtFinish(object skillAttr, SUnit attacker)
	{
	}
	
	/// <summary>
	/// onDead and IamDead call Lua without a try block, so a Lua error reaches the caller.
	/// </summary>
	public override void onDead()
	{
		_onDead();
		if (lfonDead != null)
		{
			lfonDead.Call(new object[] { });
		}
	}

	public virtual void _onDead()
	{
	}

	public void IamDead()
	{
		_IamDead();
		if (lfIamDead != null)
		{
			
			lfIamDead.Call(new object[] { });
		}
	}

	public virtual void _IamDead()
	{

	}
	
	/// <summary>
	/// The pointer hooks pass this GameObject as the first Lua argument.
	/// </summary>
	public void OnClick()
	{
		_OnClick();
		if (lfOnClick != null)
		{
			
			lfOnClick.Call(new object[] { this.gameObject });
		}
		
	}

	public virtual void _OnClick()
	{
	}
	
	public void OnPress(bool isPressed)
	{
		_OnPress(isPressed);
		if (lfOnPress != null)
		{
			
			lfOnPress.Call(new object[] { this.gameObject, isPressed });
		}
		
	}

	public virtual void _OnPress(bool isPressed)
	{
	}
	
	public void OnDrag(Vector2 delta)
	{
		_OnDrag(delta);
		if (lfOnDrag != null)
		{
			
			lfOnDrag.Call(new object[] { this.gameObject, delta });
		}
	}

	public virtual void _OnDrag(Vector2 delta)
	{
	}

	/// <summary>
	/// Calls any table function by name with one argument; returns null when the function is
	/// missing or fails.
	/// </summary>
	public object[] callLuaFunc(string fname, object obj)
	{
		try
		{
			LuaFunction lf = getLuaFunc(fname);
			if (lf != null)
			{
				return lf.Call(new object[] { obj });
			}
		}
		catch (Exception e)
		{
			string msg = "call err:" + fname + ",paras=[" + obj + "]"+e;
			NAlertTxt.add(msg, Color.red);
			Debug.LogError (msg);
			Debug.LogError (e);
		}
		return null;
	}

	
	/// <summary>
	/// Starting a name again stops its pending coroutine, so only the latest delay fires. For
	/// example, "a" with 2 s and, 1 s later, "a" with 3 s fires once, at 4 s.
	/// </summary>
	public override void invoke4Lua(string callbackFunc, float sec)
	{
		
		try
		{
			
			if (coroutineMap[callbackFunc] != null)
			{
				base.StopCoroutine((Coroutine)coroutineMap[callbackFunc]);
			}
			coroutineMap[callbackFunc] = base.StartCoroutine(doInvoke4Lua(callbackFunc, sec));
			
			
		}
		catch (Exception e)
		{
			Debug.LogError(callbackFunc + ":" + e);
		}
	}

	/// <summary>
	/// With a name, that name's coroutine is stopped and its map entry removed. With null or empty,
	/// every pending coroutine is stopped.
	/// </summary>
	public void cancelInovke4lua(string callbackFunc = null)
	{
		if (callbackFunc == null || callbackFunc == string.Empty)
		{
			foreach (DictionaryEntry de in coroutineMap)
			{
				base.StopCoroutine((Coroutine)de.Value);
			}
			base.StopCoroutine("doInvoke4Lua");
			coroutineMap.Clear();
		}
		else
		{
			// The Hashtable indexer yields null for unknown keys, and Remove ignores them, so
			// unknown names are harmless.
			if (coroutineMap[callbackFunc] != null)
			{
				base.StopCoroutine((Coroutine)coroutineMap[callbackFunc]);
			}
			coroutineMap.Remove(callbackFunc);
		}
	}

	/// <summary>
	/// A null name returns null. A cached null is looked up again on each call. A table value that
	/// is not a function throws InvalidCastException.
	/// </summary>
	public LuaFunction getLuaFunc(string funcName)
	{
		if (string.IsNullOrEmpty(funcName))
		{
			return null;
		}
		LuaFunction lf = null;
		if (luaFuncMap.ContainsKey(funcName))
		{
			lf = luaFuncMap[funcName];
		}
		if (lf == null && luaTable != null)
		{
			lf = (LuaFunction)luaTable[funcName];
			luaFuncMap[funcName] = lf;
		}
		return lf;
	}
	/// <summary>
	/// The map entry is removed before the call, so the callback can reschedule itself under the
	/// same name.
	/// </summary>
	IEnumerator doInvoke4Lua(string callbackFunc, float sec)
	{
		yield return new WaitForSeconds(sec);
		try
		{
			if (coroutineMap[callbackFunc] != null)
			{
				coroutineMap.Remove(callbackFunc);
				LuaFunction f = getLuaFunc(callbackFunc);
				if (f != null)
				{
					// Immediate calls pass string.Empty; callbacks queued here are later called by
					// regain with no arguments.
					if (isPause == false)
						f.Call(new object[] { string.Empty });
					else
						invokeFuncs.Enqueue(f);
				}
			}
		}
		catch (Exception e)
		{
			string msg = "call err:doInvoke4Lua,callbakFunc=[" + callbackFunc + "]";
			NAlertTxt.add(msg, Color.red);
			Debug.LogError (msg);
			Debug.LogError (e);
		}
	}
	
	/// <summary>
	/// Resets flags and cancels all timed Lua callbacks before base.clean, then runs the C# and Lua
	/// clean hooks.
	/// </summary>
	override public void clean()
	{
        isInvincible = false;
        hurtTimes = 0;
		isCopyBody = false;
		
		
		onFinishMovetoCallback = null;
        cancelInovke4lua(null);
        base.clean();
		_clean();
		if (lfClean != null)
		{
			lfClean.Call(new object[] { });
		}
	}

	public virtual void _clean()
	{
	}

	public void setUnitTrans(Color mainColor)
	{
		if (materials == null)
		{
			return;
		}
		// All shader setters return silently when materials is null.
		materials.shader = Shader.Find("Unlit/Transparent Colored");
		materials.SetColor("_Color", mainColor);
	}

	public void setOutlineShader(Color mainColor, Color outLineColor)
	{
		if (materials == null)
		{
			return;
		}
		materials.shader = Shader.Find("Outlined/Silhouetted Diffuse");
		materials.SetColor("_Color", mainColor);
		materials.SetColor("_OutlineColor", outLineColor);
	}
	public void setToonShader(Color color)
	{
		if (materials == null)
		{
			return;
		}

		materials.shader = Shader.Find("Toon/Basic Outline");
		materials.SetColor("_Color", color);
	}

	public void setGrayShader()
	{
		if (materials == null)
		{
			return;
		}
		materials.shader = Shader.Find("Unlit/Transparent Colore Gray");
	}

	/// <summary>
	/// Changes only the properties, not the shader, so it has effect only if the current shader
	/// uses these property names.
	/// </summary>
	public void setToonShaderColor(Color mainColor, Color outLineColor, float outLineSize = 0.002f)
	{
		if (materials == null)
		{
			return;
		}

		materials.SetColor("_Color", mainColor);
		materials.SetColor("_OutlineColor", outLineColor);
		materials.SetFloat("_Outline", outLineSize);
	}

	/// <summary>
	/// Walks the whole hierarchy and swaps mat in only where the current main texture equals mat's.
	/// The SkinnedMeshRenderer is checked only when the renderer test fails. mat must not be null.
	/// </summary>
	public void setBodyMat(Transform tr, Material mat)
	{
		if (tr == null)
		{
			return;
		}

		if (tr.renderer != null && tr.renderer.material != null && tr.renderer.material.mainTexture == mat.mainTexture)
		{
			tr.renderer.material = mat;
		}
		else
		{

			SkinnedMeshRenderer sm = tr.GetComponent<SkinnedMeshRenderer>();
			if (sm != null && sm.material.mainTexture == mat.mainTexture)
			{

				sm.material = mat;
			}
		}


		for (int i = 0; i < tr.childCount; i++)
		{
			setBodyMat(tr.GetChild(i), mat);
		}
	}

	public void showShadow()
	{
		if (this.shadow != null)
		{
			NGUITools.SetActive(this.shadow, true);
		}
	}

	public void hideShadow()
	{
		if (this.shadow != null)
		{
			NGUITools.SetActive(this.shadow, false);
		}
	}
	/// <summary>
	/// The callback is stored before moving, so onArrive can fire it.
	/// </summary>
	public void moveTo(Vector3 pos,object callback = null)
	{
		this.onFinishMovetoCallback = callback;
		_moveTo(pos);
	}
	
	public virtual  void _moveTo(Vector3 pos)
	{
		// Raycasts from the current position toward pos, limited to the distance, against
		// forward.obstrucLayer. Requires aiPath, although _init tolerates a null one.
		if (Physics.Raycast(transform.position, pos - transform.position, Vector3.Distance(pos, transform.position), forward.obstrucLayer.value))//同层阻挡，走老的，为避免同层阻挡走error路径走不了
		{
			aiPath.startPathFindingAndMove(pos);
		}
		else
		{
			
			aiPath.moveLine(pos);
		}
	}

	public void moveForward(Vector3 dir)
	{
		_moveForward(dir);
		if (lfmoveForward != null)
		{
			
			lfmoveForward.Call(new object[] { dir });
		}
	}
	public virtual void _moveForward(Vector3 dir)
	{
	}

	/// <summary>
	/// isPause is set first, so timed callbacks that come due during the hooks are queued.
	/// </summary>
	override public void pause()
	{
		isPause = true;
		_pause();
		if (lfPause != null)
		{
			lfPause.Call(new object[] { });
		}
	}

	public virtual void _pause()
	{
	}

	/// <summary>
	/// isPause stays true until the queue is drained and the Lua hook has run.
	/// </summary>
	override public void regain(bool doSearch = false)
	{
		_regain(doSearch);
		while (invokeFuncs.Count > 0)
		{
			LuaFunction f = (LuaFunction)invokeFuncs.Dequeue();
			if (f != null)
			{
				f.Call(new object[]{});
			}
		}
		if (lfRegain != null)
		{
			
			lfRegain.Call(new object[] {doSearch });
		}
		isPause = false;
	}

	public virtual void _regain(bool doSearch = false)
	{
	}

	public void setAction(string action)
	{
		_setAction(action);
		if (lfsetAction != null)
		{
			
			lfsetAction.Call(new object[] { action });
		}
	}

	public virtual void _setAction(string action)
	{
	}
	public void onSomeOneDead(SUnit unit)
	{
		_onSomeOneDead(unit);
		if (lfonSomeOneDead != null)
		{
			
			lfonSomeOneDead.Call(new object[] { unit });
		}
	}
	public virtual void _onSomeOneDead(SUnit unit)
	{
	}

	/// <summary>
	/// Keeps an already pending attack; doSearchInvoke below replaces its pending call instead.
	/// </summary>
	public void doAttackInvoke(float waitSec)
	{
		if (this.IsInvoking("doAttack"))
		{
			return;
		}
		this.Invoke("doAttack", waitSec);
	}

	public void cancelAttackInvoke()
	{
		this.CancelInvoke("doAttack");
	}

	public void doSearchInvoke(float waitSec)
	{
		this.CancelInvoke("doSearchTarget");
		this.Invoke("doSearchTarget", waitSec);
	}

	public void playSkill(int id)
	{
		_playSkill(id);
		if (lfplaySkill != null)
		{
			
			lfplaySkill.Call(new object[] { id });
		}
	}

	public virtual void _playSkill(int id)
	{
	}

	public void playAttack()
	{
		_playAttack();
		if (lfplayAttack != null)
		{
			
			lfplayAttack.Call(new object[] { });
		}
	}

	public virtual void _playAttack()
	{
	}

	public void dodge(Vector3 dir)
	{
		_dodge(dir);
		if (lfdodge != null)
		{
			
			lfdodge.Call(new object[] { dir });
		}
	}

	public virtual void _dodge(Vector3 dir)
	{
	}

	/// <summary>
	/// Without a Lua hook the result is _costLan's, false by default. Lua errors are not caught
	/// here.
	/// </summary>
	public bool costLan(Hashtable skill)
	{
		bool result = _costLan(skill);
		if (lfcostLan != null)
		{
			
			object[] luaResult = lfcostLan.Call(new object[] { skill });
			if (luaResult != null && luaResult.Length > 0)
			{
				result = (bool)luaResult[0];
			}
		}
		return result;
	}
	public virtual bool _costLan(Hashtable skill)
	{
		return false;
	}

	public void fallBack(SUnit4Lua attacker, float dis, float speed, float height)
	{
		_fallBack(attacker, dis, speed, height);
		if (lffallBack != null)
		{
			
			lffallBack.Call(new object[] { attacker, dis, speed, height });
		}
	}

	public virtual void _fallBack(SUnit4Lua attacker, float dis, float speed, float height)
	{
	}

	/// <summary>
	/// The callback goes only to the C# hook; Lua receives action and nil.
	/// </summary>
	public void playAction(int action,object callback)
	{
		_playAction(action,callback);
		if (lfplayAction != null)
		{
			
			lfplayAction.Call(new object[] { action,null });
		}
	}

	public virtual void _playAction(int action,object callback)
	{
	}

	public void dizzy(float dizzyTime)
	{
		_dizzy(dizzyTime);
		if (lfdizzy != null)
		{
			
			lfdizzy.Call(new object[] { dizzyTime });
		}
	}

	public virtual void _dizzy(float dizzyTime)
	{
	}

	/// <summary>
	/// Lua only; there is no C# hook.
	/// </summary>
	public void eventDelegate(GameObject go)
	{
		if (lfeventDelegate != null)
		{
			
			lfeventDelegate.Call(new object[] { go });
		}
	}

	public virtual void dress(string dressName)
	{
		
	}

	/// <summary>
	/// Each call schedules its own unInvincible, so the earliest one ends invincibility. Calls of 5
	/// s at 0 s and 1 s at 3 s end it at 4 s.
	/// </summary>
	public void setInvincible(float  sec)
	{
		this.isInvincible = true;
		Invoke("unInvincible", sec);
	}
	public void unInvincible()
	{
		this.isInvincible = false;
	}

	int totalFadeTimes = 10;
	/// <summary>
	/// Toggles between grey and white every 0.2 s. fadeTimes must pass totalFadeTimes (10), so 11
	/// toggles take about 2.2 s, and the unit always ends white.
	/// </summary>
	public void fadeColor()
	{
		// Restarts the toggle count with grey as the first colour.
		isLight = true;
		fadeTimes = 0;
		doFadeColor();
	}

	int fadeTimes = 0;
	bool isLight = true;
	/// <summary>
	/// Trace: calls 1 to 10 alternate grey and white 0.2 s apart. Call 11 sets grey and then white
	/// at once, and schedules nothing.
	/// </summary>
	public void doFadeColor()
	{
		fadeTimes++;
		if (isLight)
		{
			isLight = false;
			setToonShader(ColorEx.getColor(128, 128, 128, 255));
		}
		else
		{
			isLight = true;
			setToonShader(Color.white);
		}
		if (fadeTimes > totalFadeTimes)
		{
			setToonShader(Color.white);
		}
		else
		{
			Invoke("doFadeColor", 0.2f);
		}
		
	}

	/// <summary>
	/// Closes the state; a later read of lua would build a fresh one through setLua.
	/// </summary>
	public void OnDestroy()
	{
		if (_lua != null)
		{
			_lua.Close();
			_lua = null;
		}
	}

}
