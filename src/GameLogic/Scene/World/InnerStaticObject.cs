/*
 * Holds a fixed-size array of inner-city soldiers and forwards play, direction and teardown calls
 * to each non-null slot. The base class creates nothing; a subclass's Create fills
 * armyControllers, and the loops need that done first because the array starts null.
 * InnerFormationObject lays out a three-by-three grid, one column per soldier type, and records
 * the four corner slots in Points. As in the marching army, the two-position Play rotates each
 * soldier's stored formationPos about Z toward the target.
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
    //内城静态部队对象类
    public class InnerStaticObject : ArmyObject
    {
        public GameObject gameObject;
        /// <summary>
        /// Slots can stay null when fewer than three soldier types are given, so every loop checks
        /// for null.
        /// </summary>
        protected InnerCityArmyController[] armyControllers = null;

        public InnerStaticObject()
        {
            // Created here, so Points is an empty list rather than null before Create runs.
            Points = new List<Vector3>();
        }

        public List<Vector3> Points { get; private set; }

        /// <summary>
        /// Does nothing here; subclasses build gameObject and armyControllers.
        /// </summary>
        public virtual void Create(Transform parent)
        {
        }

        public override void Play(Vector3 cPos, Vector3 tPos)
        {
            // Rotates the stored layout rather than the current positions, so repeated calls do
            // not compound.
            var angle = MathTools.GetAngle(cPos, tPos);
            //按照敌方角度重置部队偏移位置
            Matrix4x4 rotateMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, angle), Vector3.one);
            InnerCityArmyController armyController = null;
            for (int index = 0; index < armyControllers.Length; index++)
            {
                armyController = armyControllers[index];
                if (armyController != null)
                {
                    armyController.Play(cPos, tPos);
                    armyController.gameObject.transform.localPosition = rotateMatrix.MultiplyPoint3x4(armyController.formationPos);
                }
            }
        }

        public override void Play(Vector3 cPos, Vector3 tPos, string animationName)
        {
            InnerCityArmyController armyController = null;
            for (int index = 0; index < armyControllers.Length; index++)
            {
                armyController = armyControllers[index];
                if (armyController != null)
                {
                    armyController.Play(cPos, tPos, animationName);
                }
            }
        }

        public override void Play(GameDefine.Direction dire)
        {
            InnerCityArmyController armyController = null;
            for (int index = 0; index < armyControllers.Length; index++)
            {
                armyController = armyControllers[index];
                if (armyController != null)
                {
                    // Passes the direction straight down without moving any soldier.
                    armyController.Play(dire);
                }
            }
        }

        public void Destroy()
        {
            InnerCityArmyController armyController = null;
            for (int index = 0; index < armyControllers.Length; index++)
            {
                armyController = armyControllers[index];
                if (armyController != null)
                {
                    armyController.Destroy();
                }
            }
            // Soldiers are destroyed first, then the root object; unlike the marching army there
            // is no path object to remove.
            Helper.Asset.Destroy(gameObject);
        }
    }

    //内城行军阵型类
    public class InnerFormationObject : InnerStaticObject
    {
        private const float Spacing_x = 0.3f;
        private const float Spacing_y = 0.15f;

        public override void Create(Transform parent)
        {
            gameObject = new GameObject("InnerFormationObject");
            gameObject.transform.SetParent(parent);
            gameObject.transform.localScale = Vector3.one;
            GameDefine.SoldierType[] soldierTypes;
            // With the original city style the array holds three default enum values; any other
            // style uses three lancer columns.
            bool bRole = API.Role.InnerCityStyle == (int)CityStyleEject.CITY_MODEL_ORI_CITY;
            if (bRole)
            {
                soldierTypes = new GameDefine.SoldierType[3];
            }
            else
            {
                soldierTypes = new GameDefine.SoldierType[] { GameDefine.SoldierType.SOLDIER_TYPE_LANCER, GameDefine.SoldierType.SOLDIER_TYPE_LANCER, GameDefine.SoldierType.SOLDIER_TYPE_LANCER };
            }
            CreateFormation(gameObject, soldierTypes);

            API.Tools.SetLayer(gameObject, "MainCity");
        }

        private void CreateFormation(GameObject formation, GameDefine.SoldierType[] soldierTypes)
        {
            // Nine slots, one per grid cell. index advances only when a soldier is created, so
            // skipped columns leave their nulls at the end.
            armyControllers = new InnerCityArmyController[9];

            // Cleared first so a second Create does not add duplicate corners.
            Points.Clear();
            float _x = Spacing_x;
            int index = 0;
            for (int i = 0; i < 3; i++)
            {
                float _y = Spacing_y;
                for (int j = 0; j < 3; j++)
                {
                    // Columns past the end of soldierTypes are skipped, but _x and _y still step,
                    // so the soldiers that are created keep their grid positions.
                    if (soldierTypes.Length > i)
                    {
                        Vector3 position = new Vector3(_x, _y, 0);
                        // Only the four corners are recorded, in the order (0.3, 0.15), (0.3,
                        // -0.15), (-0.3, 0.15), (-0.3, -0.15).
                        if (i == 0 || i == 2)
                        {
                            if (j == 0 || j == 2)
                            {
                                Points.Add(position);
                            }
                        }
                         
                        InnerCityArmyController controller = new InnerCityArmyController(true, soldierTypes[i]);
                        // The name is built from the column and row indices.
                        controller.gameObject.name = API.StringHelper.StringBuilder(i, '_', j);
                        controller.gameObject.transform.SetParent(formation.transform, false);
                        controller.gameObject.transform.rotation = Quaternion.identity;
                        controller.gameObject.transform.localPosition = new Vector3(_x, _y, 0);
                        controller.gameObject.transform.localScale = Vector3.one;
                        controller.formationPos = controller.gameObject.transform.localPosition;
                        controller.Init();
                        controller.AutoPlay();
                        armyControllers[index++] = controller;
                        SpriteRenderer spriteRenderer = controller.gameObject.GetComponent<SpriteRenderer>();
                        if (spriteRenderer != null)
                        {
                            spriteRenderer.color = Color.white;
                            spriteRenderer.sortingLayerName = "High";
                        }
                    }
                    // Row step inside a column, giving y 0.15, 0 and -0.15.
                    _y -= Spacing_y;
                }
                // Columns run at x 0.3, 0 and -0.3.
                _x -= Spacing_x;
            }
        }
    }
}
