/*
 * Checks the HUD's red-note widgets against the role's red-note record as the server changes it.
 * The constructor brings the shared running game into the world and finds the server session of
 * the test role. It then clears Note on that session and waits until the client sees it cleared,
 * so each test starts with the note off. The tests set notes with ServerWorld.SetRedNote and run
 * frames until both the client's RedPointDataService record and the widgets follow. RedSetter
 * should show its dot and clear the notes through its button; RedDispatcher should show or hide
 * one object per note index.
 */
using System.Collections.Generic;
using System.Reflection;
using Civilization.GameLogic;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Civilization.Tests.EngineAttached
{
    /// <summary>
    /// The red-note widgets of the HUD's prefabs in the game: they follow the role's red-note
    /// record (red_note_rec) as the server changes it, and a tap on the badge clears its notes (343).
    /// </summary>
    [Collection("Game")]
    public class RedPointWidgetsTests
    {
        /// <summary>
        /// The note both tests toggle; ServerNote reads its bit straight from the server's table.
        /// </summary>
        private const int Note = 3;
        private readonly RunningGame mGame;
        private readonly GameSession mSession;

        public RedPointWidgetsTests(RunningGame game)
        {
            mGame = game;
            mGame.InGame();
            // An empty client record means the notes were never read for this role, so the
            // constructor logs in again before going on.
            if (API.DataService.Get<RedPointDataService>().mRedPointRecord.Data.Count == 0)
            {
                // A role made in this run entered with the notes service already started from the
                // create scene, before the role had its record: a login again reads it.
                mGame.AtLogin();
                mGame.InGame();
            }
            // The session list is private to ServerWorld, so it is read by reflection and searched
            // under a lock on the list. FindLast takes the most recent session of the test role,
            // since the login above can add a newer one.
            var sessions = (List<GameSession>)typeof(ServerWorld).GetField("mSessions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Server.World);
            lock (sessions)
                mSession = sessions.FindLast(s => s.Role != null && s.Role.Name == RunningGame.RoleName);
            // Clears the note on the server, then waits up to 60 frames for the client record to
            // drop it.
            ServerWorld.SetRedNote(mSession, Note, false);
            Assert.True(mGame.FramesUntil(() => !ClientNote(), 60));
        }

        private static bool ClientNote()
        {
            return API.DataService.Get<RedPointDataService>().mRedPointRecord.GetRedFlag(Note);
        }

        private bool ServerNote()
        {
            // Each row holds 64 notes as a 64-bit mask in its first column. For Note 3 this is row
            // 3 / 64 = 0 and mask 1L << 3 = 8. C# masks a long shift count to its low six bits, so
            // 1L << n picks the bit n % 64 within the row.
            return (mSession.Role.Tables[ServerWorld.RED_NOTE_RECORD].Rows[Note / 64].GetInt64(0) & (1L << Note)) != 0;
        }

        [Fact]
        public void RedSetterShowsItsNoteAndATapClearsIt()
        {
            GameObject welfare = new GameObject("WelfareBtn", typeof(RectTransform));
            // The object stays inactive until the setter's button, dot and note list are filled
            // in, and is activated only afterwards.
            welfare.SetActive(false);
            GameObject dot = new GameObject("Red", typeof(RectTransform));
            dot.transform.SetParent(welfare.transform, false);
            RedSetter setter = welfare.AddComponent<RedSetter>();
            setter.removeRedBtn = welfare.AddComponent<Button>();
            setter.redPointGo = dot;
            // Two notes are listed, but only Note is changed by the test.
            setter.redList = new[] { 40, Note };
            welfare.SetActive(true);
            mGame.Frames(1);
            // After one frame the dot is hidden, because Note was cleared in the constructor.
            Assert.False(dot.activeSelf);

            ServerWorld.SetRedNote(mSession, Note, true);
            Assert.True(mGame.FramesUntil(() => dot.activeSelf, 60));
            // The text returned by the run command has to confirm that the click reached
            // WelfareBtn.
            Assert.Contains("clicked WelfareBtn", mGame.Run("click WelfareBtn"));

            // The tap has to hide the dot on the client and also clear the bit in the server's
            // record.
            Assert.True(mGame.FramesUntil(() => !dot.activeSelf, 60));
            Assert.False(ServerNote());
            setter.Destroy();
            Object.Destroy(welfare);
        }

        [Fact]
        public void RedDispatcherShowsTheObjectsOfTheNotesThatChange()
        {
            // The note is set before the dispatcher exists, so its first frame has to show the
            // note's object from the current record.
            ServerWorld.SetRedNote(mSession, Note, true);
            Assert.True(mGame.FramesUntil(ClientNote, 60));
            GameObject hall = new GameObject("ActivityHall", typeof(RectTransform));
            hall.SetActive(false);
            GameObject tip = new GameObject("Tip", typeof(RectTransform));
            tip.transform.SetParent(hall.transform, false);
            // The tip starts inactive and the other object starts active, so after one frame each
            // state can only come from the dispatcher.
            tip.SetActive(false);
            GameObject other = new GameObject("Tip9", typeof(RectTransform));
            other.transform.SetParent(hall.transform, false);
            RedDispatcher dispatcher = hall.AddComponent<RedDispatcher>();
            dispatcher.relationList = new List<RedDispatcher.indexGoS>
            {
                new RedDispatcher.indexGoS { index = Note, go = tip },
                new RedDispatcher.indexGoS { index = 9, go = other },
            };
            hall.SetActive(true);
            mGame.Frames(1);
            Assert.True(tip.activeSelf);
            Assert.False(other.activeSelf);

            // Each note change toggles only the object mapped to that note.
            ServerWorld.SetRedNote(mSession, Note, false);
            Assert.True(mGame.FramesUntil(() => !tip.activeSelf, 60));
            ServerWorld.SetRedNote(mSession, 9, true);
            Assert.True(mGame.FramesUntil(() => other.activeSelf, 60));
            // Note 9 is cleared again, because the constructor only resets Note.
            ServerWorld.SetRedNote(mSession, 9, false);
            mGame.Frames(5);
            dispatcher.Destroy();
            Object.Destroy(hall);
        }
    }
}
