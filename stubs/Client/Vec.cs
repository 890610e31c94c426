// Stand-in for the VecNet library: the 2D vector that the robot uses.
using System;

namespace VecNet
{
    public struct Vec
    {
        public double x, y;

        public Vec(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vec operator -(Vec a, Vec b) => new Vec(a.x - b.x, a.y - b.y);

        public double Length() => Math.Sqrt(x * x + y * y);

        // radians
        public double GetAngle() => Math.Atan2(y, x);
    }
}
