/*
 * Spawns catapult stone effects on the world map under a custom layer of the tile map. The first
 * call loads the stone and explosion prefabs synchronously and caches them. Each shot instantiates
 * a stone, turns it 45 degrees, attaches or reuses a ShootMapGravity component, and hands it the
 * start, target, range and explosion prefab. Every stone is also added to a shared list, which
 * Destroy walks to destroy any stones still alive before dropping the prefab references.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    public class WorldMapEffectMgr : EventDispatcher
    {
        public WorldMapEffectMgr(TileMap tileMap)
        {
            mTileMapPointer = tileMap;
            // If effectRoot is null, the local-position overload of ShowToneEffect returns false
            // at once.
            effectRoot = mTileMapPointer.GetCustomLayer("WorldMapEffectRoot", -1);

            // The same list is passed to every stone through SetPool.
            shootObjects = new List<GameObject>();
        }
        ~WorldMapEffectMgr()
        {
            Destroy();
        }

        List<GameObject> shootObjects;

        public override void Destroy()
        {

            if (shootObjects != null)
            {
                for (int i = 0; i < shootObjects.Count; i++)
                {
                    if (shootObjects[i] != null)
                    {
                        GameObject.Destroy(shootObjects[i]);
                    }
                }
            }

            stoneprefab = null;
            explosionStonePrefab = null;
            base.Destroy();

        }

        GameObject effectRoot;
        TileMap mTileMapPointer;

        public bool ShowToneEffect(Vector3 localAttackP, Vector2Int queryRan)
        {

            if (effectRoot == null) return false;

            // A temporary child converts the layer-local point into world space and is destroyed
            // right after its position is read.
            GameObject dumyForPos = new GameObject();
            dumyForPos.transform.parent = effectRoot.transform;
            dumyForPos.transform.localPosition = localAttackP;

            // The z component is forced to 0.
            Vector3 attackP = new Vector3(dumyForPos.transform.position.x, dumyForPos.transform.position.y, 0f);

            Helper.Asset.Destroy(dumyForPos);

            // The stone starts 8 units below and to the left of the target. For example, target
            // (20, 30) gives a start of (12, 22).
            return ShowToneEffect(attackP - new Vector3(8f, 8f, 0), attackP, queryRan);
        }
        public bool ShowToneEffect(Vector3 initPos, Vector3 attackP, Vector2Int queryRan)
        {


            if (stoneprefab == null)
            {
                stoneprefab = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.EffectSkillPathNew,"Effect_Skill_Catapult01")) as GameObject;

            }

            if (explosionStonePrefab == null)
            {
                explosionStonePrefab = Helper.Asset.LoadAsset(API.StringHelper.StringBuilder(ResourceDefine.EffectSkillPathNew,"Effect_Skill_Catapult02")) as GameObject;
            }

            // If either prefab failed to load, nothing is spawned and false is returned. The load
            // is tried again on the next call, because the field stays null.
            if (stoneprefab != null && explosionStonePrefab != null)
            {

                // The stone is created at the world position initPos. Assigning transform.parent
                // afterwards keeps that world position.
                GameObject stone = GameObject.Instantiate(stoneprefab, initPos, Quaternion.identity);

                stone.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 45));

                if (effectRoot != null)
                {
                    stone.transform.parent = effectRoot.transform;
                }
                ShootMapGravity s = stone.GetComponent<ShootMapGravity>();
                if (s == null)
                {

                    s = stone.AddComponent<ShootMapGravity>();
                }
                s.Init(initPos, attackP, queryRan, explosionStonePrefab, OnToneEffectDestoryHandler);
                s.SetPool(shootObjects);


                stone.SetActive(true);


                shootObjects.Add(stone);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Empty callback passed to each stone's Init.
        /// </summary>
        private void OnToneEffectDestoryHandler(Vector3 vec)
        {
        }
        GameObject stoneprefab;
        GameObject explosionStonePrefab;
    }
}
