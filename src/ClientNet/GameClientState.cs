/*
 * Keeps the client's picture of the world between messages: one current scene, the player's ident
 * and the views by number. EntryScene starts an empty scene that the receiver then fills. Lookups
 * of scene objects and view items go through this state and return null once the scene or view is
 * gone.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using SysUtils;

namespace ClientNet
{
    /// <summary>
    /// What the client knows of the game world: the current scene with its objects, which of
    /// them is the player, and the views (containers the server shows the player).
    /// </summary>
    public class GameClient : IGameClient
    {
        private GameScene mScene;
        private UniqueID mPlayerIdent;
        private readonly SortedDictionary<int, GameView> mViews = new SortedDictionary<int, GameView>();

        public IGameScene GetCurrentScene()
        {
            return mScene;
        }

        /// <summary>
        /// Replaces any previous scene, so the objects of an earlier scene are dropped while the
        /// views are kept. The new scene object carries the scene ident both as its ident and as
        /// its object id.
        /// </summary>
        public GameScene EntryScene(UniqueID player, UniqueID scene)
        {
            mPlayerIdent = player;
            mScene = new GameScene();
            mScene.SetIdent(scene);
            mScene.SetObjId(scene);
            return mScene;
        }

        /// <summary>
        /// Only the scene goes; the player ident and the views stay, so IsPlayer still answers for
        /// the old player.
        /// </summary>
        public void ExitScene()
        {
            mScene = null;
        }

        /// <summary>
        /// Null when no scene has been entered or the player's object has not been added to it yet.
        /// </summary>
        public IGameSceneObj GetCurrentPlayer()
        {
            return GetSceneObj(mPlayerIdent);
        }

        public bool IsPlayer(UniqueID ident)
        {
            return ident == mPlayerIdent;
        }

        public IGameSceneObj GetSceneObj(UniqueID ident)
        {
            return mScene != null ? mScene.GetSceneObj(ident) : null;
        }

        public IGameView GetView(int view_ident)
        {
            GameView view;
            mViews.TryGetValue(view_ident, out view);
            return view;
        }

        /// <summary>
        /// An existing view with the same number is replaced, and its items go with it.
        /// </summary>
        public GameView CreateView(int view_ident, int capacity)
        {
            GameView view = new GameView(capacity);
            mViews[view_ident] = view;
            return view;
        }

        public bool DeleteView(int view_ident)
        {
            return mViews.Remove(view_ident);
        }

        public IGameViewObj GetViewObj(int view_ident, int item_ident)
        {
            IGameView view = GetView(view_ident);
            return view != null ? view.GetViewObjByIdent(item_ident) : null;
        }

        public int GetViewCount()
        {
            return mViews.Count;
        }

        /// <summary>
        /// Appends the view numbers, lowest first, after any values already in result; a null
        /// result is created first.
        /// </summary>
        public void GetViewList(ref VarStore args, ref VarStore result)
        {
            if (result == null)
                result = VarStore.CreateVarStore();
            foreach (int ident in mViews.Keys)
            {
                result.AddInt(ident);
            }
        }

        /// <summary>
        /// Resets to the state of a new client: no scene, player UniqueID.Zero and no views. Always
        /// returns true.
        /// </summary>
        public bool ClearAll()
        {
            mScene = null;
            mPlayerIdent = UniqueID.Zero;
            mViews.Clear();
            return true;
        }
    }
}
