/*
 * Models one board cell as a color, a tag, a hit-point count and a serial byte, and answers the
 * rule questions the board asks about it. A cell with zero hit points is empty, and IsColor,
 * IsGoal, IsNexus and similar checks then return false. The BeforeClear variants look only at
 * color or tag, so a cell that has just been cleared can still be classified. The connection tests
 * decide which neighbors link, with Nexus matching any normal color. Hits lower HitPoint by one,
 * and equality and hashing treat every empty cell as the same value.
 */
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public class Cell : IEquatable<Cell>, IEqualityComparer<Cell> {
    /// <summary>
    /// Red through Yellow are the normal colors. NormalCount equals Halo, which is 4, and Count
    /// equals Random, which is 9.
    /// </summary>
    public enum Colors : byte {
        Red, Blue, Green, Yellow,
        Halo, Ring,
        Void, Nexus,
        Obstacle,
        Random,

        Count = Random, NormalCount = Halo
    };
    public enum Tags : byte {
        None, Goal,
        Holy, Shadow,
        Bomb, Cross,

        Count
    };

    public Tags Tag;
    public Colors Color;
    /// <summary>
    /// Hits lower this by one. Once it reaches 0 the cell is empty and CanTakeHit refuses further
    /// hits.
    /// </summary>
    public byte HitPoint;
    public byte Serial;

    public Cell() {
        Color = Colors.Red;
        Tag = Tags.None;
        HitPoint = 0;
        Serial = 0;
    }
    public Cell(Cell c) {
        Color = c.Color;
        Tag = c.Tag;
        HitPoint = c.HitPoint;
        Serial = c.Serial;
    }
    public Cell(Colors c, Tags t, byte hp, byte s = 0) {
        Color = c;
        Tag = t;
        HitPoint = hp;
        Serial = s;
    }

    public static bool IsNullOrEmpty(Cell cell) {
        return cell == null || cell.IsEmpty();
    }

    public bool IsEmpty() {
        return HitPoint == 0;
    }

    public bool IsPower() {
        return !IsEmpty() && IsPowerBeforeClear();
    }
    public bool IsPowerBeforeClear() {
        return Tag == Tags.Bomb || Tag == Tags.Cross || Color == Colors.Nexus;
    }

    public bool IsGoal() {
        // This relies on enum order: Goal, Holy and Shadow are 1, 2 and 3, so all three count as
        // goals.
        return !IsEmpty() && (byte)Tag >= (byte)Tags.Goal && (byte)Tag <= (byte)Tags.Shadow;
    }
    public bool IsHoly() {
        return !IsEmpty() && Tag == Tags.Holy;
    }
    public bool IsHolyOrShadow() {
        return !IsEmpty() && (Tag == Tags.Holy || Tag == Tags.Shadow);
    }
    public bool IsShadow() {
        return !IsEmpty() && Tag == Tags.Shadow;
    }

    public bool IsColorBeforeClear() {
        return (byte)Color < (byte)Colors.Halo;
    }
    public bool IsColor() {
        return !IsEmpty() && IsColorBeforeClear();
    }

    public bool IsNexusBeforeClear() {
        return Color == Colors.Nexus;
    }
    public bool IsNexus() {
        return !IsEmpty() && IsNexusBeforeClear();
    }

    public bool IsObstacleBeforeClear() {
        return Color == Colors.Obstacle;
    }
    public bool IsObstacle() {
        return !IsEmpty() && IsObstacleBeforeClear();
    }

    /// <summary>
    /// True only for a Ring cell whose non-empty neighbors show all four normal colors. For
    /// example, neighbors Red, Red, Blue and Green give three distinct colors and fail, while
    /// adding a Yellow passes. Null neighbors are skipped.
    /// </summary>
    public bool IsRingConnectable(Cell[] neighbors) {
        if (Color == Colors.Ring) {
            var colorSet = new HashSet<Colors>();
            for (int i = 0; i < neighbors.Length; i++) {
                if (neighbors[i] != null && neighbors[i].IsColor()) {
                    colorSet.Add(neighbors[i].Color);
                }
            }
            if (colorSet.Count == (int)Colors.NormalCount) {
                return true;
            }
        }
        return false;
    }
    public bool IsNoneNexusConnectable(Cell cell) {
        if (IsColor() && cell != null && cell.IsColor() && Color == cell.Color) {
            return true;
        }
        return false;
    }

    public bool IsConnectable(Cell cell)
    {
        // Nexus matches any non-empty normal color in either direction, but two Nexus cells never
        // match here.
        if (cell != null && !cell.IsEmpty()) {
            if (IsColor() && (Color == cell.Color || cell.Color == Colors.Nexus)) {
                return true;
            }
            if (Color == Colors.Nexus && cell.IsColor()) {
                return true;
            }
        }
        return false;
    }
    public bool IsConnectable(Cell second, Cell third) {
        if (IsConnectable(second) && second.IsConnectable(third)) {
            // A chain of three also needs its ends to match, except that Nexus ends, which
            // IsConnectable rejects, are accepted here. For example, Red, Nexus, Red passes, and
            // Nexus, Red, Nexus passes through the second clause.
            if (IsConnectable(third) || (Color == Colors.Nexus && (third.Color == Color))) {
                return true;
            }
        } else if (IsNexus() && second != null && second.IsNexus() && third != null && third.IsNexus()) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 是否可以承受来自周围的输入
    /// </summary>
    public bool CanTakeExternalHit() {
        return !IsEmpty() && Tag != Tags.Bomb && Tag != Tags.Cross && Color != Colors.Nexus;
    }

    /// <summary>
    /// 尝试承受来自周围的命中。
    /// 可能会失败，但还是需要消耗步数
    /// </summary>
    public bool TakeExternalHit() {
        if (CanTakeExternalHit()) {
            --HitPoint;
            return true;
        }
        return false;
    }

    public bool CanTakeHit(bool isHarmony) {
        // Holy and Shadow cells resist normal hits and take damage only when isHarmony is set.
        return HitPoint > 0 && (!(Tag == Tags.Shadow || Tag == Tags.Holy) || isHarmony);
    }

    public bool TakeHit(List<Cell> list, bool isHarmony = false) {
        if (CanTakeHit(isHarmony)) {
            // The snapshot is taken before the decrement, so the list records the cell as it was
            // when hit.
            list.Add(new Cell(this));
            --HitPoint;
            return true;
        }
        return false;
    }

    public override string ToString() {
        return "$" + Tag + "/" + Color + "/" + HitPoint;
    }

    public bool Equals(Cell other) {
        if (other == null) {
            return false;
        }
        // Any two empty cells are equal whatever their color, tag or serial.
        if ((IsEmpty() && other.IsEmpty()) || (Color == other.Color && Tag == other.Tag && HitPoint == other.HitPoint && Serial == other.Serial)) {
            return true;
        }
        return false;
    }
    public bool Equals(Cell c1, Cell c2) {
        if (c1 == null && c2 == null) {
            return true;
        }
        if (c1 != null && c2 != null) {
            return c1.Equals(c2);
        }
        return false;
    }

    public override int GetHashCode() {
        return GetHashCode(this);
    }

    public int GetHashCode(Cell cell) {
        // Empty cells are all equal, so they share one hash.
        return cell.IsEmpty() ? 0 : ((byte)cell.Color << 24) + ((byte)cell.Tag << 16) + (cell.HitPoint << 8) + cell.Serial;
    }
}
