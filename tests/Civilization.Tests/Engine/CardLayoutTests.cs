using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;
using Xunit;

namespace Civilization.Tests.EngineAttached
{
    /// <summary>
    /// The formation panel's hero card row: a CHorizontalCardLayoutGroup on the scroll content,
    /// its element and card pools and viewport as the prefab wires them.
    /// </summary>
    [Collection("Frames")]
    public class CardLayoutTests
    {
        private static GameObject Ui(string name, Transform parent, Vector2 size)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null)
                go.transform.SetParent(parent, false);
            ((RectTransform)go.transform).sizeDelta = size;
            return go;
        }

        [Fact]
        public void CardsLineUpLargestInTheMiddleOnTopAndComeBackFromThePools()
        {
            GameObject view = Ui("GeneralScrollView", null, new Vector2(800, 300));
            GameObject viewPort = Ui("ViewPort", view.transform, new Vector2(800, 300));
            GameObject content = Ui("Content", viewPort.transform, new Vector2(0, 300));
            content.SetActive(false);
            ScrollRectPool elements = Ui("ElementPool", view.transform, Vector2.zero).AddComponent<ScrollRectPool>();
            GameObject slot = Ui("Element", elements.transform, new Vector2(200, 300));
            slot.AddComponent<Element>();
            ScrollRectPool cards = Ui("CardPool", view.transform, Vector2.zero).AddComponent<ScrollRectPool>();
            Ui("Card", cards.transform, new Vector2(200, 300));
            CHorizontalCardLayoutGroup group = content.AddComponent<CHorizontalCardLayoutGroup>();
            group.viewPort = (RectTransform)viewPort.transform;
            group.ElementPool = elements;
            group.PrefabPool = cards;
            group.start_x = 20f;
            elements.poolObjectPrefab = slot;
            slot.SetActive(false);
            content.SetActive(true);

            group.SetCellClass<ScrollCellBase>();
            group.SetObjectsToFill(new ArrayList { "Caesar", "Cleopatra", "Hannibal", "Nero", "Brutus" });
            group.RefreshCells();

            List<Element> row = new List<Element>(content.GetComponentsInChildren<Element>());
            Assert.Equal(5, row.Count);
            row.Sort((a, b) => ((RectTransform)a.transform).anchoredPosition.x.CompareTo(((RectTransform)b.transform).anchoredPosition.x));
            float x = 20f;
            Element top = row[0];
            for (int i = 0; i < row.Count; i++)
            {
                RectTransform card = (RectTransform)row[i].transform;
                Assert.Equal(x, card.anchoredPosition.x, 2);
                Assert.InRange(card.localScale.x, 0.8f, 1f);
                x += 200f * card.localScale.x;
                Assert.Equal(new[] { "Caesar", "Cleopatra", "Hannibal", "Nero", "Brutus" }[i], row[i].GetComponentInChildren<ScrollCellBase>().GetData());
                if (row[i].depth > top.depth)
                    top = row[i];
            }
            Assert.Equal("Hannibal", top.GetComponentInChildren<ScrollCellBase>().GetData());
            Assert.All(row, e => Assert.True(e == top || e.transform.GetSiblingIndex() < top.transform.GetSiblingIndex()));
            Assert.True(top.transform.localScale.x > 0.95f);
            Assert.Equal(x + 20f, ((RectTransform)content.transform).sizeDelta.x, 1);

            group.ClearCells();
            group.SetObjectsToFill(new ArrayList { "Spartacus" });
            group.RefreshCells();
            Element[] reused = content.GetComponentsInChildren<Element>();
            Assert.Single(reused);
            Assert.Contains(reused[0], row);
            Assert.Equal("Spartacus", reused[0].GetComponentInChildren<ScrollCellBase>().GetData());
            Assert.Equal(4, elements.transform.childCount - 1);
            Object.DestroyImmediate(view);
        }
    }
}
