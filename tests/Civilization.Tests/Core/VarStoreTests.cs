/*
 * Tests VarStore, the ordered list of typed values used for event payloads and request bodies. It
 * covers cursor reads without an index, indexed reads, copying and appending ranges, and how the
 * two event systems hand a payload to their handlers.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using SysUtils;
using Xunit;

namespace Civilization.Tests.Core
{
    public class VarStoreTests
    {
        [Fact]
        public void EveryPanelHandlerReadsTheEventFromItsStart()
        {
            // A panel raises one UIEvent; each listener reads the values one after another.
            EventDispatcher panel = new EventDispatcher();
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(7);
            data.AddString("city");
            int first = 0, second = 0;
            string name = null;
            // Both handlers read through the cursor. The second one still gets 7, so the
            // dispatcher rewinds the cursor before each listener.
            panel.AddEventListener(99001, e => { first = (e as UIEvent).data.GetInt(); name = (e as UIEvent).data.GetString(); });
            panel.AddEventListener(99001, e => { second = (e as UIEvent).data.GetInt(); });

            Assert.True(panel.DispatchEvent(new UIEvent(99001, data)));
            Assert.Equal(7, first);
            Assert.Equal("city", name);
            Assert.Equal(7, second);
        }

        [Fact]
        public void GameEventPayloadIsEmptiedAfterItsHandlersButAClonedCopyStays()
        {
            ObjectListenerEvent events = new ObjectListenerEvent();
            VarStore kept = null;
            long roleId = 0;
            UniqueID player = UniqueID.Zero;
            events.Add(EventDefine.Reserved_Message_Define_21, e =>
            {
                player = e.data.GetUniqueID(0);
                roleId = e.data.GetInt64(1);
                // Clone copies the values into a new store, so kept still holds them after Send
                // empties data.
                kept = e.data.Clone();
            });
            VarStore data = VarStore.CreateVarStore();
            data.AddUniqueID(new UniqueID(3, 9));
            data.AddInt64(1234567890123L);

            events.Send(EventDefine.Reserved_Message_Define_21, data);

            Assert.Equal(new UniqueID(3, 9), player);
            Assert.Equal(1234567890123L, roleId);
            // Send clears the payload after its handlers run, leaving count 0.
            Assert.Equal(0, data.GetCount());
            Assert.Equal(2, kept.GetCount());
            // A UniqueID prints as its two parts joined by a hyphen.
            Assert.Equal("3-9", kept.GetUniqueID(0).ToString());
        }

        [Fact]
        public void CopyTakesACountAndAppendTakesARangeFromTheSource()
        {
            // The recruit request sends everything after the leading flag (RecruitPanelService),
            // and a scene switch passes on the callback's arguments from index 4 (WorldSceneService).
            VarStore evt = VarStore.CreateVarStore();
            evt.AddBool(true);
            evt.AddInt(5);
            evt.AddString("army");
            VarStore request = VarStore.CreateVarStore();
            request.AddInt(99);
            // Copy(source, start, count) replaces the store's contents. The 99 is gone, and evt's
            // values 1 and 2 (5 and "army") take positions 0 and 1.
            request.Copy(evt, 1, evt.GetCount() - 1);
            Assert.Equal(2, request.GetCount());
            Assert.Equal(5, request.GetInt(0));
            Assert.Equal("army", request.GetString(1));

            VarStore args = VarStore.CreateVarStore();
            for (int i = 0; i < 6; i++)
            {
                args.AddInt(i * 10);
            }
            VarStore tail = VarStore.CreateVarStore();
            // Append(source, from, to) adds the values from index 4 up to, but not including, the
            // count 6, which are 40 and 50.
            tail.Append(args, 4, args.GetCount());
            Assert.Equal(2, tail.GetCount());
            Assert.Equal(40, tail.GetInt(0));
            Assert.Equal(50, tail.GetInt(1));
        }

        [Fact]
        public void ReadsFollowTheStoredKindAndGiveDefaultsPastTheEnd()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt64(5000000000L);
            store.AddFloat(2.75f);
            store.AddWideStr("wide");
            store.AddDelegate(new System.Action(() => { }));

            Assert.Equal(VAR_TYPE.VAR_TYPE_INT64, store.GetVar(0).GetVarType());
            Assert.Equal(5000000000L, store.GetInt64());
            // The cursor now stands on the float 2.75, which reads as the int 2. The next read
            // turns the wide string into a plain string.
            Assert.Equal(2, store.GetInt());
            Assert.Equal("wide", store.GetString());
            // PopVar removes the last value, the delegate, which drops the count from 4 to 3.
            Assert.NotNull(store.PopVar().GetDelegate());
            Assert.Equal(3, store.GetCount());
            // Indexed reads past the end give defaults: 0, the empty string and null.
            Assert.Equal(0, store.GetInt(10));
            Assert.Equal(string.Empty, store.GetString(10));
            Assert.Null(store.GetObject(10));
        }
    }
}
