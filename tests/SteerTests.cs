/*
 * Tests the steering grid. MapCreater.Init splits a rectangle into 100-unit cells and marks the
 * hero footprint, whose side depends on the unit designation, around a central cell. Coordinates
 * map to cells and bounds are checked in both directions. The tests also cover the A* open list,
 * whose vertices come out in ascending F = G + H.
 */
using System.Collections.Generic;
using System.Linq;
using SteerManager;
using UnityEngine;
using Xunit;

public class SteerTests : EngineTest
{
    static MapCreater Map(float x0, float y0, float x1, float y1, int ut)
    {
        var m = new MapCreater();
        m.Init(new Rect(x0, y0, x1 - x0, y1 - y0), 100, ut);
        return m;
    }

    static int Blocked(MapCreater m)
    {
        // Counts cells of any non-walkable type across all columns.
        return m.ValidMapData.Sum(c => c.Count(p => p.type != VertexType.Walkable));
    }

    [Fact]
    public void InitBuildsGridWithHeroFootprint()
    {
        // 1000 × 800 in 100-unit cells gives 10 columns of 8. The footprint is 3 × 3, 9 cells,
        // with HardToWalk1 at the center [5][4] and HardToWalk around it.
        MapCreater m = Map(0, 0, 1000, 800, (int)HeroDesignation.SAMURI_HERO);
        Assert.Equal(10, m.ValidMapData.Length);
        Assert.Equal(8, m.ValidMapData[3].Length);
        Assert.Equal(VertexType.HardToWalk1, m.ValidMapData[5][4].type);
        Assert.Equal(VertexType.HardToWalk, m.ValidMapData[4][3].type);
        Assert.Equal(9, Blocked(m));
        // (650, 550) falls in a footprint cell, (750, 550) one column to the right does not.
        Assert.False(m.IsPositionAvalible(new Vector3(650, 550, 0)));
        Assert.True(m.IsPositionAvalible(new Vector3(750, 550, 0)));
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData((int)HeroDesignation.ESCARD_HERO, 3)]
    [InlineData((int)HeroDesignation.CAPTAIN, 5)]
    public void FootprintSideFollowsDesignation(int ut, int side)
    {
        // Corners (-150, -50) and (850, 650) give x from -1 to 8 and y from 0 to 6. Array indices
        // are offset by the left edge, so column index 2 holds x = 1. The footprint side is 1, 3
        // or 5 by designation.
        MapCreater m = Map(-150, -50, 850, 650, ut);
        Assert.Equal(new[] { -1, 8, 0, 6 }, new[] { m.LeftEdge, m.RightEdge, m.DownEdge, m.UpEdge });
        Assert.Equal(9, m.ValidMapData.Length);
        MapPoint p = m.ValidMapData[2][1];
        Assert.Equal((1, 1), (p.x, p.y));
        Assert.Equal(side * side, Blocked(m));
        // Loops over the footprint square centered on column index 4 and row 3; i - 1 turns the
        // column index back into an x coordinate.
        for (int i = 4 - side / 2; i <= 4 + side / 2; i++)
            for (int j = 3 - side / 2; j <= 3 + side / 2; j++)
                Assert.False(m.IsPositionAvalible(new MapBound(i - 1, j)));
        Assert.Equal(VertexType.HardToWalk1, m.ValidMapData[4][3].type);
    }

    [Fact]
    public void FlushAndBoundsAgreeWithGetMapBound()
    {
        MapCreater m = Map(-150, -50, 850, 650, 0);
        // (-1, 0) and the cell of (250, 150), which is (2, 1) with z ignored, get blocked. x = 8
        // and x = -3 lie outside the -1..7 columns and change nothing, so with the one-cell
        // footprint the count is 3.
        m.FlushMap(new MapBound(-1, 0), VertexType.HardToWalk);
        m.FlushMap(new Vector3(250, 150, 99), VertexType.HardToWalk);
        m.FlushMap(new MapBound(8, 0), VertexType.HardToWalk);
        m.FlushMap(new Vector3(-250, 0, 0), VertexType.HardToWalk);
        Assert.Equal(3, Blocked(m));
        Assert.Equal(VertexType.HardToWalk, m.ValidMapData[0][0].type);
        Assert.False(m.IsPositionAvalible(new Vector3(299, 199, 0)));
        Assert.True(m.IsPositionAvalible(new Vector3(399, 199, 0)));

        Assert.True(m.valid(new MapBound(7, 5)));
        Assert.False(m.valid(new MapBound(7, 6)));
        Assert.False(m.valid(new MapBound(-2, 0)));
        // -50 maps to x = -1, so positions are floored into cells, not truncated toward zero.
        Assert.True(m.GetMapBound(new Vector3(-50, 599, 0)) == new MapBound(-1, 5));
        Assert.True(m.Valid(new MapBound(2, 1), new Vector3(299, 199, 0)));
        // 300 already belongs to column 3, so the position is not inside cell (2, 1).
        Assert.False(m.Valid(new MapBound(2, 1), new Vector3(300, 199, 0)));
        Assert.False(m.IsPositionAvalible(new Vector3(-120, 0, 0)));
    }

    [Fact]
    public void OpenListPopsInAscendingF()
    {
        var l = new VertexOpenList();
        int[] fs = { 20, 3, 10, 12, 16, 11, 4 };
        for (int i = 0; i < fs.Length; i++)
            l.Push(new Vertex(i + 1, 9) { G = fs[i] - 2, H = 2 });
        Assert.Equal(11, l.getVertexByPosition(6, 9).F);
        Assert.Null(l.getVertexByPosition(6, 8));
        Assert.Null(l.getVertexByPosition(0, 0));
        var got = new List<int>();
        while (l.Count > 0)
            got.Add(l.Pop().F);
        Assert.Equal(new[] { 3, 4, 10, 11, 12, 16, 20 }, got);

        // F is computed from the current G and H, so it follows later changes to either.
        var v = new Vertex { G = 2 };
        Assert.Equal(2, v.F);
        v.H = 3;
        Assert.Equal(5, v.F);
        v.G = 0;
        Assert.Equal(3, v.F);
    }
}
