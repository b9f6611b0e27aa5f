/*
 * Builds alliance-log and activity lists in code or from loaded prefabs, fills them with
 * SetObjectsToFill followed by RefillCells, RefreshCells or FreshSingleItem, and checks the rows
 * the list yields. MakeDayList lays out day rows so that each carries a nested list whose template
 * has time, desc and type children, and each day's entries are reached through its DataScroll
 * child. Every list is filled only after SetCellClass has named its cell type. Text reads back
 * through a child path and its CText. Two tests load panel prefabs from Resources instead of
 * building rows by hand.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.UI
{
    /// <summary>
    /// The alliance log list: a LoopVerticalScrollRect of day rows (AllianceLogLoopScrollItem), each
    /// filling its own inner list with one entry row (AllianceLogDescLoopScrollItem) per entry.
    /// The rows are built from a prefab laid out as the cells look their children up.
    /// </summary>
    public class LoopScrollRectTests
    {
        /// <summary>
        /// Creates a named GameObject with a RectTransform, parents it without keeping world
        /// position and adds each given component type in order; with no types it is a bare
        /// RectTransform child.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, params System.Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            foreach (System.Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>
        /// A list with a Content child and a Pools child whose first child is the row template.
        /// </summary>
        private static T MakeList<T>(GameObject go, out GameObject template) where T : LoopScrollRect
        {
            T list = go.AddComponent<T>();
            list.content = Child(go, "Content").GetComponent<RectTransform>();
            GameObject pools = Child(go, "Pools", typeof(ScrollRectPool));
            // Pools holds a ScrollRectPool, and the row template is its first child; callers hang
            // the row's own children on the template after this returns.
            template = Child(pools, "Row");
            return list;
        }

        /// <summary>
        /// Builds the outer day list. Its template gets a LayoutElement, a bg child, a time CText
        /// and a DataScroll child that is itself a LoopVerticalScrollRect, whose entry template has
        /// time, desc and type children. Only the outer list gets SetCellClass here; the first test
        /// expects each day row to fill its inner list with AllianceLogDescLoopScrollItem entries.
        /// </summary>
        private static LoopVerticalScrollRect MakeDayList()
        {
            GameObject scroll = new GameObject("Scroll", typeof(RectTransform));
            GameObject day;
            LoopVerticalScrollRect list = MakeList<LoopVerticalScrollRect>(scroll, out day);
            day.AddComponent<LayoutElement>();
            Child(day, "bg");
            Child(day, "time", typeof(CText));
            GameObject entry;
            // The inner list's return value is dropped; the day cell reaches it later through the
            // DataScroll path.
            MakeList<LoopVerticalScrollRect>(Child(day, "DataScroll"), out entry);
            Child(entry, "time", typeof(CText));
            Child(entry, "desc", typeof(CText));
            Child(entry, "type", typeof(CImage));
            list.SetCellClass<AllianceLogLoopScrollItem>();
            return list;
        }

        /// <summary>
        /// One entry per desc, each timed as the day's time plus ':' and its index: Day("05-01",
        /// "built", "moved", "left") gives entry times 05-01:0, 05-01:1 and 05-01:2. With no descs
        /// the entry list is empty, and every entry uses the default Fort_Log_TYPE.
        /// </summary>
        private static AllianceLogData Day(string time, params string[] descs)
        {
            List<AllianceLogInfoData> entries = new List<AllianceLogInfoData>();
            for (int i = 0; i < descs.Length; i++)
            {
                entries.Add(new AllianceLogInfoData(default(Fort_Log_TYPE), time + ":" + i, descs[i]));
            }
            return new AllianceLogData(time, entries);
        }

        /// <summary>
        /// Find returns null on a missing path, so a missing child or CText fails the calling test
        /// with an exception rather than a null text.
        /// </summary>
        private static string Text(Component cell, string path)
        {
            return cell.transform.Find(path).GetComponent<CText>().text;
        }

        [Fact]
        public void FillMakesOneRowPerObjectAndEachRowFillsItsOwnList()
        {
            LoopVerticalScrollRect list = MakeDayList();
            // Two days holding three entries and one entry; RefillCells(0) fills from the first
            // object.
            list.SetObjectsToFill(new ArrayList { Day("05-01", "built", "moved", "left"), Day("05-02", "joined") });
            list.RefillCells(0);

            AllianceLogLoopScrollItem[] days = list.GetAllScrollBase<AllianceLogLoopScrollItem>();
            Assert.Equal(2, days.Length);
            Assert.Equal(2, list.content.childCount);
            Assert.Equal(new[] { "05-01", "05-02" }, new[] { Text(days[0], "time"), Text(days[1], "time") });
            // Each cell's index matches the position of its object in the ArrayList.
            Assert.Equal(new[] { 0, 1 }, new[] { days[0].index, days[1].index });

            LoopVerticalScrollRect inner = days[0].transform.Find("DataScroll").GetComponent<LoopVerticalScrollRect>();
            AllianceLogDescLoopScrollItem[] entries = inner.GetAllScrollBase<AllianceLogDescLoopScrollItem>();
            Assert.Equal(new[] { "built", "moved", "left" }, System.Array.ConvertAll(entries, e => Text(e, "desc")));
            // The third entry reads 05-01:2, so entries keep both their order and the time strings
            // Day gave them.
            Assert.Equal("05-01:2", Text(entries[2], "time"));
            // The second day's inner list holds only its own single entry, not the first day's
            // three.
            Assert.Single(days[1].transform.Find("DataScroll").GetComponent<LoopVerticalScrollRect>().GetAllScrollBase<AllianceLogDescLoopScrollItem>());
        }

        [Fact]
        public void RefillWithFewerObjectsHandsSpareRowsBackAndReusesThem()
        {
            LoopVerticalScrollRect list = MakeDayList();
            list.SetObjectsToFill(new ArrayList { Day("05-01", "a"), Day("05-02", "b"), Day("05-03", "c") });
            list.RefillCells(0);
            AllianceLogLoopScrollItem third = list.GetAllScrollBase<AllianceLogLoopScrollItem>()[2];

            // One object after three rows: one active row is expected, and the spare rows are
            // deactivated but kept, the third among them.
            list.SetObjectsToFill(new ArrayList { Day("06-01", "x", "y") });
            list.RefreshCells();
            AllianceLogLoopScrollItem[] days = list.GetAllScrollBase<AllianceLogLoopScrollItem>();
            Assert.Single(days);
            Assert.Equal("06-01", Text(days[0], "time"));
            Assert.Equal(1, list.content.childCount);
            Assert.False(third.gameObject.activeSelf);

            // Three objects again. The deactivated third row should come back at position 1 or 2,
            // showing the text of the object at that position. Counting inactive children, the
            // list still holds just three day cells, so no new row was made.
            list.SetObjectsToFill(new ArrayList { Day("07-01"), Day("07-02", "z"), Day("07-03") });
            list.RefreshCells();
            days = list.GetAllScrollBase<AllianceLogLoopScrollItem>();
            int at = System.Array.IndexOf(days, third);
            Assert.InRange(at, 1, 2);
            Assert.True(third.gameObject.activeSelf);
            // at + 1 maps a position to its day, so position 2 must read 07-03.
            Assert.Equal("07-0" + (at + 1), Text(third, "time"));
            Assert.Equal(3, list.GetComponentsInChildren<AllianceLogLoopScrollItem>(true).Length);
        }

        [Fact]
        public void FreshSingleItemRefillsOnlyThatRow()
        {
            LoopVerticalScrollRect list = MakeDayList();
            list.SetObjectsToFill(new ArrayList { Day("05-01", "a"), Day("05-02", "b") });
            list.RefillCells(0);

            // FreshSingleItem replaces the object at index 1 and returns true. Index 2 lies past
            // the two filled objects, so it returns false and leaves the rows as they were.
            Assert.True(list.FreshSingleItem(Day("05-09", "c", "d"), 1));
            Assert.False(list.FreshSingleItem(Day("05-10"), 2));
            AllianceLogLoopScrollItem[] days = list.GetAllScrollBase<AllianceLogLoopScrollItem>();
            Assert.Equal(new[] { "05-01", "05-09" }, new[] { Text(days[0], "time"), Text(days[1], "time") });
            // The refreshed row's inner list now holds the new day's two entries.
            Assert.Equal(2, days[1].transform.Find("DataScroll").GetComponent<LoopVerticalScrollRect>().GetAllScrollBase<AllianceLogDescLoopScrollItem>().Length);
        }
            [Fact]
        public void ListOnAPlaceholderPrefabMakesItsRowsFromThePlaceholderTemplate()
        {
            // The rows come from the template already inside the loaded panel, so that template
            // must carry the time and DataScroll children the day cell looks up.
            GameObject panel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/AllianceBuildLogPanel"));
            LoopVerticalScrollRect list = panel.transform.Find("Log/Scroll").GetComponent<LoopVerticalScrollRect>();
            list.SetCellClass<AllianceLogLoopScrollItem>();
            // The middle day has no entries, which puts an empty inner list between two filled
            // ones.
            list.SetObjectsToFill(new ArrayList { Day("05-01", "built", "left"), Day("05-02"), Day("05-03", "joined") });
            list.RefillCells(0);

            AllianceLogLoopScrollItem[] days = list.GetAllScrollBase<AllianceLogLoopScrollItem>();
            Assert.Equal(new[] { "05-01", "05-02", "05-03" }, System.Array.ConvertAll(days, d => Text(d, "time")));
            LoopScrollRect inner = days[0].transform.Find("DataScroll").GetComponent<LoopScrollRect>();
            Assert.Equal(new[] { "built", "left" }, System.Array.ConvertAll(inner.GetAllScrollBase<AllianceLogDescLoopScrollItem>(), e => Text(e, "desc")));
        }
        [Fact]
        public void ARowsClickReachesTheListsListenersWithTheRowsObject()
        {
            GameObject panel = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/OperationActivityPanel"));
            LoopVerticalScrollRect list = panel.transform.Find("Menu/Scroll").GetComponent<LoopVerticalScrollRect>();
            list.SetCellClass<ActivityCellItem>();
            List<object> clicked = new List<object>();
            // ActivityCellItem clicks arrive as a BubbleEvent; the listener records the first
            // object in its data.
            list.AddEventListener(ActivityCellItem.ClickActivityItem, e => clicked.Add(((BubbleEvent)e).data.GetObject(0)));
            ArrayList infos = new ArrayList
            {
                new Config.ActivityInfo { Name = "Sign in", Select = true },
                new Config.ActivityInfo { Name = "Wheel", IsNew = true },
            };
            list.SetObjectsToFill(infos);
            list.RefillCells(0);

            ActivityCellItem[] rows = list.GetAllScrollBase<ActivityCellItem>();
            Assert.Equal(new[] { "Sign in", "Wheel" }, System.Array.ConvertAll(rows, r => Text(r, "BtnActivity/Text")));
            // The second info sets IsNew but not Select, so its New marker is shown and its
            // imgSelected is hidden.
            Assert.True(rows[1].transform.Find("BtnActivity/New").gameObject.activeSelf);
            Assert.False(rows[1].transform.Find("BtnActivity/imgSelected").gameObject.activeSelf);

            rows[1].transform.Find("BtnActivity").GetComponent<CButton>().onClick.Invoke();
            // The click delivers the very info object filled at that position, not a copy.
            Assert.Same(infos[1], Assert.Single(clicked));

            // After ClearCells(true), pressing a former row's button adds nothing: clearing cuts
            // the rows off from the list's listeners.
            list.ClearCells(true);
            rows[0].transform.Find("BtnActivity").GetComponent<CButton>().onClick.Invoke();
            Assert.Single(clicked);
        }
}
}
