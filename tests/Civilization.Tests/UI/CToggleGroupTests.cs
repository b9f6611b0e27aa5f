using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.UI
{
    /// <summary>
    /// Tab toggles under a CToggleGroup, as the panels wire them: the toggles join the group they
    /// sit under, the group's event hears each toggle that changes, and one toggle on switches the
    /// others off.
    /// </summary>
    public class CToggleGroupTests
    {
        [Fact]
        public void OneToggleOnSwitchesTheOthersOffAndEveryChangeIsReported()
        {
            GameObject root = new GameObject("ToggleGroup", typeof(RectTransform));
            CToggleGroup group = root.AddComponent<CToggleGroup>();
            CToggle[] toggles = new CToggle[3];
            for (int i = 0; i < toggles.Length; i++)
            {
                GameObject go = new GameObject("Tab" + i, typeof(RectTransform));
                go.transform.SetParent(root.transform, false);
                toggles[i] = go.AddComponent<CToggle>();
                toggles[i].SetToogleIndex(i * 10);
            }
            List<string> heard = new List<string>();
            group.OnNotifyToggleOnEvent.AddListener(t => heard.Add(t.ToggleIndex + (t.isOn ? " on" : " off")));

            group.SelectedIndex(10);
            Assert.Equal(10, group.GetSelectedIndex());
            Assert.Contains("10 on", heard);

            heard.Clear();
            group.SelectedIndex(20);
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(toggles, t => t.isOn));
            Assert.Contains("20 on", heard);
            Assert.Contains("10 off", heard);
            Assert.Equal(20, group.GetSelectedIndex());

            heard.Clear();
            group.SelectedIndex(5);
            Assert.Empty(heard);
            Assert.Equal(20, group.GetSelectedIndex());
        }
    }
}
