/*
 * Builds and drives a small marching army inside the inner city. Create makes a root object under
 * the given parent and fills it with up to three columns of three soldiers, one column per entry
 * of the soldier-type array. Each soldier is an InnerCityArmyController whose starting local
 * position is stored as formationPos. The first Play overload turns the whole layout toward a
 * target by rotating those stored positions, while the second only passes an animation name down.
 * Create must run before Play or Destroy, because the controller list exists only after
 * CreateFormation, and Destroy also expects path to be assigned.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Define;
using Civilization.Launch.Tools;
using Civilization.Launch.Utils.Character;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    //内城部队类
    public class InnerArmyObject : ArmyObject
    {
        /// <summary>
        /// Root object named after the army UID; every soldier object is parented under it.
        /// </summary>
        public GameObject gameObject;

        /// <summary>
        /// Filled in creation order, three soldiers per column, column by column; it stays null
        /// until CreateFormation runs.
        /// </summary>
        private List<InnerCityArmyController> armyControllers;
        public PathLine path { get; set; }
        /// <summary>
        /// Reads the LineRenderer from the path object on every access and yields null when no path
        /// is assigned.
        /// </summary>
        public LineRenderer lineRenderer {
            get
            {
                if (path != null)
                {
                    return path.GetComponent<LineRenderer>();
                }
                return null;
            }
        }

        private const float RiderWidth = 0.06f;
        private const float ArcherWidth = 0.03f;
        private const float FootManWidth = 0.03f;
        /// <summary>
        /// Spacing_x is the x of the first column only; later columns step left by the fixed
        /// amounts in CreateFormation, not by this value.
        /// </summary>
        private const float Spacing_x = 0.2f;
        /// <summary>
        /// Spacing_y is both the top row's y and the gap between rows, so each column sits at y
        /// 0.15, 0 and -0.15.
        /// </summary>
        private const float Spacing_y = 0.15f;

        public void Create(string ArmyUID, Transform parent, GameDefine.SoldierType[] soldierTypes)
        {
            gameObject = new GameObject(ArmyUID);
            gameObject.name = ArmyUID;
            gameObject.transform.SetParent(parent);
            gameObject.transform.localScale = Vector3.one;

            // The soldiers are built before the layer is set, so the children already exist when
            // SetLayer runs.
            CreateFormation(gameObject, soldierTypes);

            API.Tools.SetLayer(gameObject, "MainCity");
        }

        public override void Play(Vector3 cPos, Vector3 tPos)
        {
            // The angle becomes a rotation about Z that is applied to each soldier's stored
            // formationPos, not its current position, so repeated calls do not compound. Example:
            // at an angle of 90 the slot (0.2, 0.15) becomes (-0.15, 0.2).
            var angle = MathTools.GetAngle(cPos, tPos);
            //按照敌方角度重置部队偏移位置
            Matrix4x4 rotateMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one);
            for (int i = 0; i < armyControllers.Count; i++)
            {
                // Each soldier first plays toward the target, then moves to its rotated slot in
                // the root's local space.
                armyControllers[i].Play(cPos, tPos);
                armyControllers[i].gameObject.transform.localPosition = rotateMatrix.MultiplyPoint3x4(armyControllers[i].formationPos);
            }
        }

        public override void Play(Vector3 cPos, Vector3 tPos, string animationName)
        {
            // Only forwards the animation; the layout keeps whatever rotation the last
            // two-argument Play gave it.
            for (int i = 0; i < armyControllers.Count; i++)
            {
                armyControllers[i].Play(cPos, tPos, animationName);
            }
        }

        public void Destroy()
        {
            // Soldiers are torn down first, then the root object, then the path's object, which
            // must already be assigned.
            for (int i = 0; i < armyControllers.Count; i++)
            {
                armyControllers[i].Destroy();
            }
            Helper.Asset.Destroy(gameObject);
            Helper.Asset.Destroy(path.gameObject);
        }

        private void CreateFormation(GameObject formation, GameDefine.SoldierType[] soldierTypes)
        {
            // Replaces any earlier list, so it holds only the soldiers from this call.
            armyControllers = new List<InnerCityArmyController>();
            float _x = Spacing_x;
            // Only the first three types are read, so a shorter array gives fewer columns and an
            // empty one gives none. Types other than archer, footman and rider are skipped without
            // moving _x, so the next column takes their place. Example: rider, archer, footman
            // puts the columns at x 0.2, -0.06 and -0.29.
            for (int i = 0; i < 3; i++)
            {
                if (soldierTypes.Length > i)
                {
                    GameDefine.SoldierType type = soldierTypes[i];
                    if (type == GameDefine.SoldierType.SOLDIER_TYPE_ARCHER)
                    {
                        CreateArcherColumn(formation, (int)type, _x);
                        _x -= 0.23f;
                    }
                    else if (type == GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN)
                    {
                        CreateFootManColumn(formation, (int)type, _x);
                        _x -= 0.23f;
                    }
                    else if (type == GameDefine.SoldierType.SOLDIER_TYPE_RIDER)
                    {
                        CreateRiderColumn(formation, (int)type, _x);
                        // Riders leave a wider gap (0.26) than archers and footmen (0.23).
                        _x -= 0.26f;
                    }
                }
            }
        }

        private void CreateRiderColumn(GameObject formation, int type, float _x)
        {
            // Rows start at the top and step down, giving y 0.15, 0 and -0.15 for index 0, 1 and
            // 2.
            float _y = Spacing_y;
            for (int index = 0; index < 3; index++)
            {
                InnerCityArmyController controller = new InnerCityArmyController(true, GameDefine.SoldierType.SOLDIER_TYPE_RIDER);
                // The name is built from the numeric soldier type and the row index.
                controller.gameObject.name = API.StringHelper.StringBuilder(type, '_', index);
                // Passing false keeps the values set below local to the formation root instead of
                // preserving a world position.
                controller.gameObject.transform.SetParent(formation.transform, false);
                controller.gameObject.transform.rotation = Quaternion.identity;
                controller.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                controller.gameObject.transform.localScale = Vector3.one;
                // Recorded after placement; Play rotates this value to rebuild the layout.
                controller.formationPos = controller.gameObject.transform.localPosition;
                controller.Init();
                // Init runs before AutoPlay for each soldier.
                controller.AutoPlay();
                armyControllers.Add(controller);
                SpriteRenderer spriteRenderer = controller.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = Color.white;
                    // A soldier without a SpriteRenderer is still added; only one that has a
                    // SpriteRenderer is tinted white and moved to the "High" sorting layer.
                    spriteRenderer.sortingLayerName = "High";
                }
                _y -= Spacing_y;
            }
        }

        private void CreateFootManColumn(GameObject formation, int type, float _x)
        {
            float _y = Spacing_y;
            for (int index = 0; index < 3; index++)
            {
                // Same steps as the rider column, with footman soldiers.
                InnerCityArmyController controller = new InnerCityArmyController(true, GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN);
                controller.gameObject.name = API.StringHelper.StringBuilder(type, '_', index);
                controller.gameObject.transform.SetParent(formation.transform, false);
                controller.gameObject.transform.rotation = Quaternion.identity;
                controller.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                controller.gameObject.transform.localScale = Vector3.one;
                controller.formationPos = controller.gameObject.transform.localPosition;
                controller.Init();
                controller.AutoPlay();
                armyControllers.Add(controller);
                SpriteRenderer spriteRenderer = controller.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = Color.white;
                    spriteRenderer.sortingLayerName = "High";
                }
                _y -= Spacing_y;
            }
        }


        private void CreateArcherColumn(GameObject formation, int type, float _x)
        {
            float _y = Spacing_y;
            for (int index = 0; index < 3; index++)
            {
                // Same steps again, with archer soldiers.
                InnerCityArmyController controller = new InnerCityArmyController(true, GameDefine.SoldierType.SOLDIER_TYPE_ARCHER);
                controller.gameObject.name = API.StringHelper.StringBuilder(type, '_', index);
                controller.gameObject.transform.SetParent(formation.transform, false);
                controller.gameObject.transform.rotation = Quaternion.identity;
                controller.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                controller.gameObject.transform.localScale = Vector3.one;
                controller.formationPos = controller.gameObject.transform.localPosition;
                controller.Init();
                controller.AutoPlay();
                armyControllers.Add(controller);
                SpriteRenderer spriteRenderer = controller.gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.color = Color.white;
                    spriteRenderer.sortingLayerName = "High";
                }
                _y -= Spacing_y;
            }
        }
    }
}
