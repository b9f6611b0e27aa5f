using System.IO;
using Civilization.GameLogic.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Civilization.Tests.Player
{
    /// <summary>
    /// The Player's typed commands on a friend row (FriendsItemBase): a click on the row's label
    /// reaches the row's own click handler, a disabled row takes no click, and tree shows the label and the row's state.
    /// </summary>
    public class PlayerCommandTests
    {
        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        [Fact]
        public void ClickReachesTheRowUnlessItIsDisabled()
        {
            StringWriter output = new StringWriter();
            PlayerHost host = new PlayerHost(output);
            GameObject canvas = new GameObject("FriendsCanvas", typeof(RectTransform), typeof(Canvas));
            GameObject item = Child(Child(canvas, "Row0"), "Item");
            Child(item, "Name").AddComponent<Text>().text = "Friend 1";
            FriendsItemBase row = item.AddComponent<FriendsItemBase>();
            int clicks = 0;
            row.onClick.AddListener(() => clicks++);

            host.Execute("frames 2");
            while (host.FramesToRun > 0)
            {
                host.Frame(0.02f);
            }
            host.Execute("click FriendsCanvas/Row0/Item/Name");
            Assert.Equal(1, clicks);
            Assert.Contains("clicked FriendsCanvas/Row0/Item", output.ToString());

            row.interactable = false;
            host.Execute("click FriendsCanvas/Row0/Item");
            Assert.Equal(1, clicks);

            host.Execute("tree FriendsCanvas");
            Assert.Contains("Item [clickable disabled]", output.ToString());
            Assert.Contains("Name \"Friend 1\"", output.ToString());
            Object.DestroyImmediate(canvas);
        }
    }
}
