/*
 * Callback signature that hands a SceneLoadInfo to code waiting on a scene load.
 */
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic;

namespace Civilization.Core.Asset
{
  public delegate void SceneLoadCallback(SceneLoadInfo sceneInfo);
}
