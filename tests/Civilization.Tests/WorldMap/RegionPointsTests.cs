using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Civilization.Tests.WorldMap
{
    /// <summary>
    /// A region takes the map points whose pixel on its region texture has the region's colour. Map
    /// points run top-down while texture rows run bottom-up, and only red, green and blue count.
    /// </summary>
    public class RegionPointsTests
    {
        [Fact]
        public void ARegionCollectsThePointsOnItsColourWithRowsTurnedOver()
        {
            Color red = new Color(1f, 0f, 0f, 1f);
            Texture2D texture = new Texture2D(3, 2);
            texture.SetPixel(1, 1, red);                                // top row
            texture.SetPixel(2, 0, new Color(1f, 0f, 0f, 0.5f));        // bottom row, other alpha
            texture.SetPixel(0, 0, new Color(254f / 255f, 0f, 0f, 1f)); // bottom row, another red
            RegionType region = new RegionType { id = 1001, color = red, texture = texture };

            List<IntVector2> points = new List<IntVector2>
            {
                new IntVector2(1, 0), // top row: red
                new IntVector2(1, 1), // bottom row: blank
                new IntVector2(2, 1), // bottom row: red at half alpha
                new IntVector2(0, 1), // bottom row: a different red
            };
            region.CollectPoints(points);

            Assert.Equal(new List<int> { 0, 2 }, region.points);

            // Collecting again starts from scratch.
            region.color = new Color(254f / 255f, 0f, 0f, 1f);
            region.CollectPoints(points);
            Assert.Equal(new List<int> { 3 }, region.points);
        }
    }
}
