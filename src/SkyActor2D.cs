/*
 * Drives a 2D balloon actor that flies in the sky layer, lands, and turns into a footman on the
 * ground. LoadModel keeps the loaded model as the balloon, then calls ChangeLayer(1000, Sky),
 * which snaps the balloon to sky height at once. Switching to Ground, or dying in the sky, records
 * the current game time in ballonLandSecond. Update then runs BallonLandHandler every frame to
 * lower, shrink and darken the balloon. Partway down it loads the footman and arms
 * footmanJumpSecond, so FootmanJumpHandler drops the new model to the ground. While isTransformed
 * is set, state updates and attacks are skipped.
 */
using UnityEngine;
using Civilization.Launch.Utils.Character;
using Civilization.Launch.Define;
using Civilization.Core.Pools;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Scene.Fight;
using API = Civilization.GameLogic.API;
using static Civilization.GameLogic.Scene.Fight.Actor;
using static Civilization.GameLogic.Scene.Fight.Battle;

public class SkyActor2D : ActorBase2D
{
    /// <summary>
    /// Interpolation factors that grow each step of the fly, land and jump animations; each is
    /// reset to 0 when its animation ends.
    /// </summary>
    private float mBallonFlyLerp = 0;
    private float mBallonLandLerp = 0;
    private float mFootmanJumpLerp = 0;
    //气球逼近水面的高度
    private const float BallonLandHeight = 0.3f;
    //气球高度
    private const float BallonSkyHeight = 1.5f;

    private const float BallonLandScale = 0.7f;
    //步兵降落高度
    private const float FootmanJumpHeight = 0.6f;

    /// <summary>
    /// float.MaxValue means the handler is idle; storing the current game time arms it, because
    /// Update runs a handler once game time reaches its stored value.
    /// </summary>
    private float footmanJumpSecond = float.MaxValue;
    private float ballonLandSecond = float.MaxValue;

    private bool isTransformed = false;

    /// <summary>
    /// Timer id used by BallonFlyHandler and Destroy to remove the fly timer.
    /// </summary>
    private string mBallonFlyTimeHandler = string.Empty;

    protected PrefabPools mFlySoldierPrefabPools;
    protected GameObject mFlyModel;

    /// <summary>
    /// Remembers the controller that was active when the actor went to the sky, so the end of the
    /// landing fades and re-sorts that controller.
    /// </summary>
    protected ActorController mFlyController;
    public SkyActor2D(Civilization.GameLogic.Scene.Fight.Team team, System.IntPtr pActor, GameObject parent, ShowAttack showAttack)
        : base(team, pActor, parent, showAttack)
    {
        // Draws the actor one step above order 0 from creation; LoadFootMan later returns it to 0.
        if(this.actorController != null)
        {
            this.actorController.SetOrderInLayer(1);
        }
        
    }

    protected override void UpdateState2D()
    {
        // During a layer change the native state is not read, so the flight or landing animation
        // is not interrupted.
        if(isTransformed){
            return;
        }

        mCurState = (ActorBaseState)NativeToolsEx.GetActorState(m_pActor);
        switch (mCurState)
        {
            case ActorBaseState.ACTOR_BASE_STATE_IDLE:
                {
                    ActorStateIdle();
                    break;
                }
            case ActorBaseState.ACTOR_BASE_STATE_MOVE:
                {
                    ActorStateRun();
                    break;
                }
            case ActorBaseState.ACTOR_BASE_STATE_DIZZY:
                {
                    ActorStateDizzy();
                    break;
                }
        }
    }

    /// <summary>
    /// Always reports success; while transforming it plays nothing. Every state except MOVE_ATTACK
    /// plays a single attack clip.
    /// </summary>
    public override bool Attack(int attackState)
    {
        if (isTransformed)
        {
            return true;
        }
        UpdateTarget();

        mCurState = (ActorBaseState)NativeToolsEx.GetActorState(m_pActor);
        switch (mCurState)
        {
            case ActorBaseState.ACTOR_BASE_STATE_ATTACK:
                {
                    ActorStateAttack(attackState);
                    break;
                }
            case ActorBaseState.ACTOR_BASE_STATE_MOVE_ATTACK:
                {
                    ActorStateMoveAttack(attackState);
                    break;
                }
            case ActorBaseState.ACTOR_BASE_STATE_MOVE:
                {
                    ActorStateAttack(attackState);
                    break;
                }
            default:
                {
                    ActorStateAttack(attackState);
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Picks the clip from the native attack type; any type other than melee or remote plays
    /// nothing and returns false.
    /// </summary>
    protected override bool ActorStateAttack(int attackState)
    {
        AttackType actorAttackType = (AttackType)NativeToolsEx.GetActorAttackType(this.m_pActor);
        if (actorAttackType == AttackType.ATTACK_TYPE_MELEE)
        {
            return this.actorController.Play("Attack");
        }
        else if (actorAttackType == AttackType.ATTACK_TYPE_REMOTE)
        {
            return this.actorController.Play("RemoteAttack");
        }

        return false;
    }

    protected override bool ActorStateMoveAttack(int attackState)
    {
        UpdateSpeed();
        return this.actorController.Play("MoveAttack");
    }

    /// <summary>
    /// Only a balloon that dies in the sky starts the landing sequence; the footman spawn is
    /// suppressed while mCurState is ACTOR_BASE_STATE_DEAD.
    /// </summary>
    public override void Dead()
    {
        base.Dead();
        if (mActorLayer == ActorLayer.Sky)
        {
            this.ballonLandSecond = API.GameTime.Time;
        }
    }

    /// <summary>
    /// Restores the visuals for the layer the actor is revived in: a sky actor gets its shadow and
    /// the balloon goes back to sky height, while a ground actor loses its shadow and its model is
    /// set on the ground.
    /// </summary>
    public override void Reviev()
    {
        base.Reviev();

        switch(mActorLayer){
            case ActorLayer.Sky:{
                SetEffectsLayerHandler();
                LoadShadow();
                actorController.SetSortingLayerName("Higher");
                if(mFlyModel != null){
                    mFlyModel.transform.localPosition = new Vector3(mFlyModel.transform.localPosition.x, BallonSkyHeight, mFlyModel.transform.localPosition.z);
                }
                break;
            }
            case ActorLayer.Ground:{
                SetEffectsLayerHandler();
                ReleaseShadow();
                if(yy != null)
                {
                    yy.transform.localPosition = new Vector3(yy.transform.localPosition.x,0,yy.transform.localPosition.z);
                }
                break;
            }
        }
    }
    
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        // A delta of exactly 1 runs only base.Update and skips the landing and jump steps.
        if(deltaTime == 1f){
            return;
        }

        if (API.GameTime.Time >= footmanJumpSecond)
        {
            FootmanJumpHandler(deltaTime);
        }
        if (API.GameTime.Time >= ballonLandSecond)
        {
            BallonLandHandler(deltaTime);
        }
    }

    /// <summary>
    /// A finished death clip leaves the body at half transparency, a finished attack returns the
    /// actor to idle, and any other finished clip reapplies the movement speed.
    /// </summary>
    protected override void AnimationFinishedHandler(BubbleEventBase bEvent)
    {
        SpriteAnimationEvent animationEvent = bEvent as SpriteAnimationEvent;
        if (animationEvent == null)
        {
            return;
        }
        if(animationEvent.controller.AnimationName == "Death")
        {
            actorController.SetAlpha(0.5f);
        }
        else if (animationEvent.controller.AnimationName == "RemoteAttack" 
            || animationEvent.controller.AnimationName == "Attack")
        {
            ActorStateIdle();
        }
        else
        {
            UpdateSpeed();
        }
    }

    /// <summary>
    /// keyParam is split on ';' with empty entries dropped: the first part names the projectile
    /// prefab and the second is a launch offset. Fewer than two parts spawns nothing.
    /// </summary>
    protected override void Shoot(string keyParam)
    {
        if (!string.IsNullOrEmpty(keyParam))
        {
            string[] param = API.StringHelper.Split(keyParam, ';', System.StringSplitOptions.RemoveEmptyEntries);
            if (param.Length >= 2)
            {
                string prefabName = param[0];
                //选取中心发射点
                Vector3 initPos = API.StringHelper.ParseVector3(param[1]);
                Pools pools = null;
                PrefabPools prefabPools = null;
                // Reuses an existing pool for the prefab; otherwise it creates one, seeded with a
                // fresh instance.
                if (Helper.Pool.TryGetPools(prefabName, out pools))
                {
                    prefabPools = pools as PrefabPools;
                }
                else
                {
                    GameObject prefab = InsBattleRes.GetPrefab(prefabName);
                    prefabPools = Helper.Pool.Create(prefabName, GameObject.Instantiate(prefab));
                }

                if (prefabPools != null)
                {
                    GameObject go = prefabPools.PopItem();
                    if (go != null)
                    {
                        // A direction not listed in the switch keeps angle 0.
                        float angle = 0;
                        switch(direction){
                            case Civilization.Launch.Define.GameDefine.Direction.Down:{
                                angle = 270;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Down_Right:{
                                angle = 315;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Right:{
                                angle = 17;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Up:{
                                angle = 90;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Up_Right:{
                                angle = 45;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Down_Left:{
                                angle = 225;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Up_Left:{
                                angle = 135;
                                break;
                            }
                            case Civilization.Launch.Define.GameDefine.Direction.Left:{
                                angle = 17+146;
                                break;
                            }
                        }
                        // Rotates the offset about Z by the facing angle. For example, offset
                        // (1,0,0) facing Up (90) becomes (0,1,0), so the stone starts at mShowPos
                        // + (0,2.5,0) after the sky height of 1.5 is added.
                        Vector3 ajustAngle = Quaternion.AngleAxis(angle, new Vector3(0,0,1))*initPos;
                        Vector3 ajustPos = mShowPos + ajustAngle + new Vector3(0,BallonSkyHeight,0);
                        // Detaches the stone from any parent so that it moves in world space.
                        go.transform.SetParent(null, false);

                        //左侧需要修正方向;右侧不需要修正
                        go.transform.localRotation = Quaternion.Euler(0, 0, angle);

                        ShootStone shootStone = go.GetComponent<ShootStone>();
                        // The actor goes back to idle when this listener fires; OnEffectFinished
                        // removes the listener again.
                        shootStone.AddEventListener(ACTOR_CREATED, OnEffectFinished);
                        shootStone.prefabPools = prefabPools;
                        shootStone.actorId = ActorId;
                        shootStone.initPos = ajustPos;
                        shootStone.targetPos = this.TargetPos;
                        shootStone.explosionObj = InsBattleRes.GetPrefab(shootStone.explosion);
                        shootStone.Reset();

                        go.SetActive(true);
                        // Registers the stone with ShootManager after its start and target are set
                        // and it has been reset and activated.
                        ShootManager.AddShoot(shootStone);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs once per registered effect: it unsubscribes from the effect that raised the event, then
    /// idles the actor.
    /// </summary>
    private void OnEffectFinished(BubbleEventBase bEvent)
    {
        EffectInitEvent initEvent = bEvent as EffectInitEvent;
        if (initEvent != null)
        {
            EffectInit effectInit = initEvent.effect;

            if (effectInit != null)
            {
                effectInit.RemoveEventListener(ACTOR_CREATED, OnEffectFinished);
                ActorStateIdle();
            }
        }
    }

    /// <summary>
    /// Has no effect when the layer is unchanged. It records the previous layer for Reviev and the
    /// Shop check below.
    /// </summary>
    public override void ChangeLayer(float time, ActorLayer layer)
    {
        if (mActorLayer == layer)
        {
            return;
        }
        mPrevActorLayer = mActorLayer;
        mActorLayer = layer;
        isTransformed = true;
        switch (layer)
        {
            case ActorLayer.Ground:
                {
                    if(actorController != null){
                        // time is divided by 1000, so time 2000 plays Land at half BattleSpeed.
                        actorController.SetSpeed(BattleSpeed / (time / 1000));
                    }
                    // A dead actor keeps its death pose instead of playing Land.
                    if(actorController != null && actorController.AnimationName != "Death")
                        actorController.Play("Land");
                    // Arms BallonLandHandler from the next Update.
                    ballonLandSecond = API.GameTime.Time;
                    SetEffectsLayerHandler();
                    break;
                }
            case ActorLayer.Sky:
                {
                    mFlyController = actorController;
                    actorController.Play("Stand");
                    actorController.SetOrderInLayer(3000);
                    actorController.SetSortingLayerName("Higher");
                    SetEffectsLayerHandler();
                    isTransformed = true;
                    mBallonFlyLerp = 0f;
                    // A balloon coming from the shop gets a reduced scale here, but
                    // BallonFlyImmediately resets both scales to one right after.
                    if(mPrevActorLayer == ActorLayer.Shop)
                    {
                        mShadowObj.transform.localScale = Vector3.one * BallonLandScale;
                        mFlyModel.transform.localScale = Vector3.one * BallonLandScale;
                    }
                    BallonFlyImmediately();
                    break;
                }
        }
    }

    /// <summary>
    /// Puts the balloon straight into its final sky pose and ends the transformation, so Attack and
    /// UpdateState2D resume.
    /// </summary>
    private void BallonFlyImmediately()
    {
        mFlyModel.transform.localPosition = new Vector3(mFlyModel.transform.localPosition.x, BallonSkyHeight, mFlyModel.transform.localPosition.z);
        mFlyModel.transform.localScale = Vector3.one;
        mShadowObj.transform.localScale = Vector3.one;
        mShadowRender.color = new Color(0.15f, 0.15f, 0.15f, 0.4f);
        isTransformed = false;
    }
    /// <summary>
    /// Timer step for a gradual lift-off. It adds 0.003 to the factor each tick, so the factor
    /// reaches 1 and the balloon reaches sky height after about 334 ticks. Missing models or a
    /// missing shadow stop the timer.
    /// </summary>
    private void BallonFlyHandler(VarStore var)
    {
        if (mFlyModel == null || mShadowObj == null || mShadowRender == null)
        {
            Helper.Timer.DestroyTimer(mBallonFlyTimeHandler);
            return;
        }
        mBallonFlyLerp += 0.003f;
        Vector3 endLocalPos = new Vector3(mFlyModel.transform.localPosition.x, BallonSkyHeight, mFlyModel.transform.localPosition.z);
        mFlyModel.transform.localPosition = Vector3.Lerp(mFlyModel.transform.localPosition, endLocalPos, mBallonFlyLerp);
        mFlyModel.transform.localScale = Vector3.Lerp(mFlyModel.transform.localScale, Vector3.one, mBallonFlyLerp);
        mShadowObj.transform.localScale = Vector3.Lerp(mShadowObj.transform.localScale, Vector3.one, mBallonFlyLerp);

        // The shadow fades from solid black toward the translucent grey used in the sky.
        mShadowRender.color = Color.Lerp(new Color(0f,0f,0f,1f),new Color(0.15f,0.15f,0.15f,0.4f),mBallonFlyLerp);

        if (mFlyModel.transform.localPosition == endLocalPos)
        {
            Helper.Timer.DestroyTimer(mBallonFlyTimeHandler);
            mBallonFlyLerp = 0f;
            isTransformed = false;
        }
    }

    /// <summary>
    /// Lerps from a fixed start at FootmanJumpHeight toward the ground, with time accumulated in
    /// seconds. The factor reaches 1 after one second of deltas, which lands the model exactly at y
    /// 0 and disarms the handler.
    /// </summary>
    private void FootmanJumpHandler(float deltaTime)
    {
        mFootmanJumpLerp += deltaTime;

        Vector3 endLocalPos = new Vector3(yy.transform.localPosition.x, 0, yy.transform.localPosition.z);
        yy.transform.localPosition = Vector3.Lerp(new Vector3(yy.transform.localPosition.x, FootmanJumpHeight, yy.transform.localPosition.z), endLocalPos, mFootmanJumpLerp);
        if (yy.transform.localPosition == endLocalPos)
        {
            footmanJumpSecond = float.MaxValue;
            mFootmanJumpLerp = 0;
        }
    }
    private void BallonLandHandler(float deltaTime)
    {
        // Halving the delta makes the landing factor reach 1 after two seconds; at 60 fps each
        // frame adds about 0.0083.
        deltaTime /= 2;
        // Without models or a shadow the landing is cancelled, its state is reset, and the shadow
        // is released.
        if (mFlyModel == null || mShadowObj == null || mShadowRender == null)
        {
            ballonLandSecond = float.MaxValue;
            mBallonLandLerp = 0f;
            ReleaseShadow();
            return;
        }
        mBallonLandLerp += deltaTime;
        Vector3 endLocalPos = new Vector3(mFlyModel.transform.localPosition.x, BallonLandHeight, mFlyModel.transform.localPosition.z);
        // Each step moves part of the remaining distance from the current position. Vector3.Lerp
        // clamps the factor to 1, so the position equals endLocalPos exactly once two seconds have
        // passed.
        mFlyModel.transform.localPosition = Vector3.Lerp(mFlyModel.transform.localPosition, endLocalPos, mBallonLandLerp);
        mFlyModel.transform.localScale = Vector3.Lerp(mFlyModel.transform.localScale, Vector3.one * BallonLandScale, mBallonLandLerp);
        mShadowObj.transform.localScale = Vector3.Lerp(mShadowObj.transform.localScale, Vector3.one * BallonLandScale, mBallonLandLerp);

        mShadowRender.color = Color.Lerp(new Color(0.15f,0.15f,0.15f,0.4f),new Color(0f,0f,0f,1f),mBallonLandLerp);
        if (mCurState != ActorBaseState.ACTOR_BASE_STATE_DEAD)
        {
            // Spawns the footman once the balloon is down to y 0.7 while still transforming.
            // LoadFootMan clears isTransformed, so the footman spawns only once per landing.
            if (mFlyModel.transform.localPosition.y <= BallonLandScale && isTransformed)
            {
                LoadFootMan();
                footmanJumpSecond = API.GameTime.Time;
            }
        }

        // At the end of the landing, the shadow is released and the balloon's controller is faded
        // and moved to the Low sorting layer.
        if (mFlyModel.transform.localPosition == endLocalPos)
        {
            ballonLandSecond = 0f;
            mBallonLandLerp = 0f;
            ReleaseShadow();
            if (mFlyController != null)
            {
                mFlyController.SetAlpha(0.5f);
                mFlyController.SetSortingLayerName("Low");
            }
            // The balloon model goes back to the team pool only when its name contains the fly
            // pool's name.
            if(mFlyModel.name.Contains(mFlySoldierPrefabPools.PoolName)){
                mTeam.RelaseModel(mFlySoldierPrefabPools, mFlyModel);
            }
        }
    }
    /// <summary>
    /// The parameter is ignored: the base model always loads at BallonLandHeight, and the loaded
    /// model and soldier pool become the balloon before the actor is sent to the sky.
    /// </summary>
    public override void LoadModel(float BallonSkyHeight = 0)
    {
        base.LoadModel(BallonLandHeight);
        LoadShadow();

        mFlySoldierPrefabPools = mSoldierPrefabPools;
        mFlyModel = yy;

        ChangeLayer(1000, ActorLayer.Sky);
    }
    /// <summary>
    /// Loads the transformed soldier model with a _Blue or _Red suffix chosen by showDirection,
    /// starting it at FootmanJumpHeight; any other direction loads nothing. It then ends the
    /// transformation and returns the actor to normal sorting.
    /// </summary>
    private void LoadFootMan()
    {
        string prefabPath = InsBattleRes.GetTransformSoldierModel(mSubSoliderType);

        if(!string.IsNullOrEmpty(prefabPath)){
            if(showDirection == Civilization.GameLogic.Scene.Fight.Direction.Left_Blue){                
                LoadSoldier(API.StringHelper.StringBuilder(prefabPath, "_Blue"), FootmanJumpHeight);
            }else if(showDirection == Civilization.GameLogic.Scene.Fight.Direction.Right_Red){
                LoadSoldier(API.StringHelper.StringBuilder(prefabPath, "_Red"), FootmanJumpHeight);
            }
        }else{
            LogHelper.LogError("Loaded model " + mSubSoliderType.ToString() + " failure!");
        }

        isTransformed = false;
        actorController.SetOrderInLayer(0);
        actorController.SetSortingLayerName("Normal");
        mFootmanJumpLerp = 0;
        UpdateSpeed();
    }
    /// <summary>
    /// Returns the balloon model to its own pool and removes the fly timer if it still exists.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        if (mFlySoldierPrefabPools != null)
        {
            mFlySoldierPrefabPools.PushItem(mFlyModel);
            mFlyModel = null;
            mFlySoldierPrefabPools = null;
        }
        if (Helper.Timer.IsHaveTimer(mBallonFlyTimeHandler))
        {
            Helper.Timer.DestroyTimer(mBallonFlyTimeHandler);
        }
    }
}
