/*
 * Turns a list of actor world positions into a 64 by 32 tile fog mask for the fight scene, renders
 * it through the FightFogBlur material on the GPU, and feeds the result to a sprite drawn with the
 * FogOfWar shader. Init must run first. UpdatePos writes the newest mask into mNextTexture.
 * LerpFog or ShowFogImmediately then moves it into mCurTexture, which the fog material reads as
 * _FogTex. Clear releases everything and lets Init run again.
 */
using UnityEngine;
using Civilization.GameLogic.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.Scene.Fight {
    public class FightWarFogMgr {

        /// <summary>
        /// Each actor lights a 13 by 9 tile rectangle: 6 tiles to either side of its own tile
        /// horizontally and 4 vertically, minus the four corner tiles.
        /// </summary>
        private const int ActorViewXLength = 6;
        private const int ActorViewYLength = 4;
        /// <summary>
        /// 2048/32 gives 64 columns and 1024/32 gives 32 rows; ScreenAdaption also reuses this
        /// value as the row count.
        /// </summary>
        private const int MapTileSize = 32;
        private const int mScreenWidth = 2048;
        private const int mScreenHeight = 1024;

        int mTileXLength;
        int mTileYLength;

        /// <summary>
        /// Each update fills every tile with mDarkFlag, marks tiles in an actor's view with
        /// mLightFlag and marks the actor's own tile white; mMulClr is the fog material's _Color
        /// tint.
        /// </summary>
        Color mDarkFlag = new Color(1f, 0.0f, 0.0f, 1f);
        Color mLightFlag = new Color(0.0f, 1f, 1f, 0.0f);
        Color mMulClr = new Color(1f, 1f, 1f, 1f);

        float mScreenWidthRatio;
        float mScreenHeightRatio;
        float mScreenWidthDiffer;
        float mScreenHeightDiffer;

        GameObject mFogObj;
        Material mBlurMat;
        Material mFogMat;
        SpriteRenderer mFogSpriteRender;
        Texture2D mTexBuffer;
        RenderTexture mRenderBuffer;
        RenderTexture mNextTexture;
        RenderTexture mCurTexture;
		float mBlitTime;
		Color32[] mColorBuffer;
        bool[] mTilesDisplayState;	// 记录当前缩放倍数时各瓦片的显示状态

        public bool mCalculateBattlePosAlongWidth = true; //按宽度计算战斗中的位置。
        static Vector2 actorPosOffset = new Vector2(0, -0.5f);

        bool inited;

        /// <summary>
        /// Runs once until Clear resets inited. LoadFogColor must come before the SetColor call
        /// below, and ScreenAdaption allocates the buffers that UpdatePos writes into.
        /// </summary>
        public void Init(Vector3 fogTexScale, Vector3 fogTextPos) {
            if (inited) {
                return;
            }
            inited = true;
            LoadFogColor();
            ScreenAdaption();

            mFogObj = new GameObject();
            mFogObj.name = "FightWarFog";
            mFogObj.transform.SetParent(null);
            mFogObj.transform.position = fogTextPos;
            mFogObj.transform.localScale = fogTexScale;
            // mRenderBuffer is shared scratch space, mNextTexture holds the newest mask and
            // mCurTexture holds the mask on screen; Clear returns all three with ReleaseTemporary.
            mRenderBuffer = RenderTexture.GetTemporary(mScreenWidth, mScreenHeight, 0);
            mNextTexture = RenderTexture.GetTemporary(mScreenWidth, mScreenHeight, 0);
            mCurTexture = RenderTexture.GetTemporary(mScreenWidth, mScreenHeight, 0);
            Shader blurShader = Shader.Find("FightFogBlur");
            mBlurMat = new Material(blurShader);
            Shader fogShader = Shader.Find("FogOfWar");
            mFogMat = new Material(fogShader);
            mFogMat.SetColor("_Color", mMulClr);
            mFogSpriteRender = mFogObj.AddComponent<SpriteRenderer>();
            mFogSpriteRender.material = mFogMat;
            mFogSpriteRender.sprite = Sprite.Create(new Texture2D(mScreenWidth, mScreenHeight), new Rect(0, 0, mScreenWidth, mScreenHeight), new Vector2(0.5f, 0.5f));
            API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
        }

        private void OnScreenChanged(ObjectEvent oEvent) {
            ScreenAdaption();
        }

        /// <summary>
        /// Example on a 1920x1080 screen: mScreenWidthDiffer = (2160 - 1920) / 2 = 120 and
        /// mScreenHeightRatio = 1024 / 1080 ≈ 0.948. Screen x 0 then maps to about 114 and x 1920
        /// to about 1934, which centres the real screen inside a 2160-wide 2:1 area scaled to 2048.
        /// </summary>
        void ScreenAdaption() {
            mTileXLength = 64;
            mTileYLength = MapTileSize;
            float screenRatio = Screen.height * 2f;
            mScreenWidthDiffer = (screenRatio - Screen.width) / 2f;
            float screenHeightRatio = Screen.width * 0.5f;
            mScreenHeightDiffer = (screenHeightRatio - Screen.height) / 2f;
            mScreenWidthRatio = mScreenWidth / (float)Screen.width;
            mScreenHeightRatio = mScreenHeight / (float)Screen.height;
            mColorBuffer = new Color32[mTileXLength * mTileYLength];
            mTilesDisplayState = new bool[mTileXLength * mTileYLength];
            if (mTexBuffer == null) {
                mTexBuffer = new Texture2D(mTileXLength, mTileYLength);
                mTexBuffer.wrapMode = TextureWrapMode.Clamp;
            }
        }

        void LoadFogColor() {
            Xml.Serializer.DSceneEffectColorSer ser = API.Serial.GetXmlSerializer<Xml.Serializer.DSceneEffectColorSer>(string.Empty);
            if (ser != null) {
                Xml.Serializer.DSceneEffectColorInfo info = ser.GetBySceneType(GameLogic.Manager.SceneManager.SceneType.FightScene);
                if (info != null) { mMulClr = info.color; }
            }
        }

        //更新迷雾
        public void UpdatePos(List<Vector2> actorPosList) {
            // A null list returns before anything is written, so the fog keeps its last state. An
            // empty list still runs and leaves every tile dark.
            if (actorPosList == null) {
                return;      
            }
            Vector2 actorScreenPos;
            IntVector2 rootTileIndex;
            List<IntVector2> actorResultTileIndexList = new List<IntVector2>();
            foreach (Vector2 item in actorPosList) {
                actorScreenPos = API.Camera.FightCamera.WorldToScreenPoint(item + actorPosOffset);

                // The default branch scales by height and shifts x by mScreenWidthDiffer. The
                // other branch scales both axes by the width ratio and shifts y by
                // mScreenHeightDiffer.
                if (!mCalculateBattlePosAlongWidth) {
                    actorScreenPos.x = actorScreenPos.x * mScreenWidthRatio;
                    actorScreenPos.y = (actorScreenPos.y + mScreenHeightDiffer) * mScreenWidthRatio;
                }
                else {
                    actorScreenPos.x = (actorScreenPos.x + mScreenWidthDiffer) * mScreenHeightRatio;
                    actorScreenPos.y = actorScreenPos.y * mScreenHeightRatio;
                }
                rootTileIndex = GetTileIndex(actorScreenPos);
                if (!actorResultTileIndexList.Contains(rootTileIndex)) {
                    actorResultTileIndexList.Add(rootTileIndex);
                }
            }
            for (int i = 0; i < mColorBuffer.Length; i++) {
                mColorBuffer[i] = mDarkFlag;
            }
            for (int k = 0; k < actorResultTileIndexList.Count; k++) {
                rootTileIndex = actorResultTileIndexList[k];
                int rootIndex = TileIndex(rootTileIndex.x, rootTileIndex.y);
                if (rootIndex >= 0) {
                    // The low end is clamped at 0. The high end can reach the grid size, but
                    // TileIndex returns -1 there, so those cells are skipped. Example: a root of
                    // (10, 5) covers x 4..16 and y 1..9.
                    for (int x = (rootTileIndex.x - ActorViewXLength) < 0 ? 0 : rootTileIndex.x - ActorViewXLength; x <= rootTileIndex.x + ActorViewXLength && x <= mTileXLength; x++) {
                        for (int y = (rootTileIndex.y - ActorViewYLength) < 0 ? 0 : rootTileIndex.y - ActorViewYLength; y <= rootTileIndex.y + ActorViewYLength && y <= mTileYLength; y++) {
                            // Only the exact corners are skipped, such as (4,1) and (16,9) for a
                            // root of (10,5). When a side is clamped at 0, its corners are never
                            // reached, so they stay lit.
                            if ((x == rootTileIndex.x - ActorViewXLength || x == rootTileIndex.x + ActorViewXLength) &&
                                (y == rootTileIndex.y - ActorViewYLength || y == rootTileIndex.y + ActorViewYLength)) {
                                continue;
                            }
                            int index = TileIndex(x, y);
                            if (index != -1) {
                                mColorBuffer[index] = mLightFlag;
                            }
                        }
                    }
                    // This is written after the loops so the root tile ends up white rather than
                    // light.
                    mColorBuffer[rootIndex] = Color.white;
                }
            }
            mTexBuffer.SetPixels32(mColorBuffer);
            mTexBuffer.Apply();
            // The 64x32 mask goes through pass 0 into the 2048x1024 mRenderBuffer, and the result
            // is copied to mNextTexture for LerpFog.
            Graphics.Blit(mTexBuffer, mRenderBuffer, mBlurMat, 0);
            Graphics.Blit(mRenderBuffer, mNextTexture);
        }

        /// <summary>
        /// Copies the shown fog into mRenderBuffer, binds it as _LastTex, and renders mNextTexture
        /// through pass 1 into mCurTexture, so pass 1 sees both the old and the new mask.
        /// mRenderBuffer no longer holds UpdatePos's output after this.
        /// </summary>
        public void LerpFog() {
            Graphics.Blit(mCurTexture, mRenderBuffer);
            mBlurMat.SetTexture("_LastTex", mRenderBuffer);
            Graphics.Blit(mNextTexture, mCurTexture, mBlurMat, 1);
            mFogMat.SetTexture("_FogTex", mCurTexture);
        }

        /// <summary>
        /// Copies mRenderBuffer, not mNextTexture, so it shows the newest mask only when called
        /// after UpdatePos and before a LerpFog has reused mRenderBuffer.
        /// </summary>
        public void ShowFogImmediately() {
            Graphics.Blit(mRenderBuffer, mCurTexture);
            mFogMat.SetTexture("_FogTex", mCurTexture);
        }

        /// <summary>
        /// Row-major index into the 64x32 buffers, for example (3, 2) gives 3 + 2 * 64 = 131. It
        /// returns -1 for any cell off the grid.
        /// </summary>
        int TileIndex(int x, int y) {
            if (x >= 0 && y >= 0 && x < mTileXLength && y < mTileYLength) {
                return x + y * mTileXLength;
            }
            else {
                return -1;
            }
        }
        
        /// <summary>
        /// Divides by the 32-pixel tile size and rounds any fraction up. For example, x 40 gives
        /// 1.25 and then tile 2, while x 64 gives exactly 2 and stays 2.
        /// </summary>
        IntVector2 GetTileIndex(Vector2 actorScreenPos) {
            float tileIndexX = actorScreenPos.x / MapTileSize;
            float tileIndexY = actorScreenPos.y / MapTileSize;
            if (tileIndexX > Mathf.Floor(tileIndexX)) {
                tileIndexX = Mathf.Floor(tileIndexX) + 1f;
            }
            if (tileIndexY > Mathf.Floor(tileIndexY)) {
                tileIndexY = Mathf.Floor(tileIndexY) + 1f;
            }
            return new IntVector2(tileIndexX, tileIndexY);
        }

        /// <summary>
        /// Resets inited, releases the temporaries, destroys the sprite, its texture, the object,
        /// mTexBuffer and both materials, and unsubscribes the screen handler.
        /// </summary>
        public void Clear() {
            inited = false;
            RenderTexture.ReleaseTemporary(mRenderBuffer);
            RenderTexture.ReleaseTemporary(mNextTexture);
            RenderTexture.ReleaseTemporary(mCurTexture);
            if (mFogSpriteRender != null && mFogSpriteRender.sprite != null) {
                UnityEngine.Object.Destroy(mFogSpriteRender.sprite.texture);
                UnityEngine.Object.Destroy(mFogSpriteRender.sprite);
            }
            if (mFogObj != null) {
                UnityEngine.Object.DestroyObject(mFogObj);
            }
            if (mTexBuffer != null) {
                GameObject.Destroy(mTexBuffer);
            }
            if (mBlurMat != null) {
                UnityEngine.Object.DestroyObject(mBlurMat);
            }
            if (mFogMat != null) {
                UnityEngine.Object.DestroyObject(mFogMat);
            }
            API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
        }
    }
}
