/*
 * A mutable point with double coordinates. It supports component-wise addition and subtraction and
 * value equality by exact coordinate match.
 */
namespace MouseCrossingUI.Utils
{
    // 画布上点（虚拟坐标）类
    public class CanvasPoint
    {
        // 构造函数
        public CanvasPoint()
        {
            XPos = 0;
            YPos = 0;
        }

        public CanvasPoint(double xPoint, double yPoint)
        {
            XPos = xPoint;
            YPos = yPoint;
        }

        public double XPos { get; set; }
        public double YPos { get; set; }

        /// <summary>
        /// Builds a new point and leaves both operands unchanged; a null operand throws
        /// NullReferenceException when its XPos is read.
        /// </summary>
        public static CanvasPoint operator +(CanvasPoint aPoint, CanvasPoint bPoint)
        {
            return new CanvasPoint(aPoint.XPos + bPoint.XPos, aPoint.YPos + bPoint.YPos);
        }

        public static CanvasPoint operator -(CanvasPoint aPoint, CanvasPoint bPoint)
        {
            return new CanvasPoint(aPoint.XPos - bPoint.XPos, aPoint.YPos - bPoint.YPos);
        }

        public static bool operator ==(CanvasPoint aPoint, CanvasPoint bPoint)
        {
            // The reference check comes first so that two null operands compare equal before the
            // null test runs.
            if (ReferenceEquals(aPoint, bPoint)) return true;
            if (ReferenceEquals(aPoint, null) || ReferenceEquals(bPoint, null)) return false;
            // Coordinates are compared exactly, so (0.1 + 0.2, 0) is not equal to (0.3, 0).
            return aPoint.XPos == bPoint.XPos && aPoint.YPos == bPoint.YPos;
        }

        public static bool operator !=(CanvasPoint aPoint, CanvasPoint bPoint)
        {
            return !(aPoint == bPoint);
        }

        public override bool Equals(object obj)
        {
            CanvasPoint point = obj as CanvasPoint;
            if (point != null)
            {
                return XPos == point.XPos && YPos == point.YPos;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Equal points give equal hashes, but (1, 2) and (2, 1) collide. Because the
            // coordinates can be changed, a point mutated after it is used as a dictionary key is
            // no longer found.
            return XPos.GetHashCode() ^ YPos.GetHashCode();
        }
    }
}
