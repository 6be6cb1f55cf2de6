/*
 * Server document for a world that spans a range of levels and has a star gate requirement; worlds
 * compare by their upper level bound.
 */
using Kanga;
using System;

namespace SpillzServerObjects
{
    public class SpillzWorld : ServerObjectDocument, IComparable<SpillzWorld>
    {
        public int starGateRequirement;

        public int levelUpperBound;
        public int levelLowerBound;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("level_lower_bound", () => levelLowerBound);
            AddMapping("level_upper_bound", () => levelUpperBound);
            AddMapping("star_gate_requirement", () => starGateRequirement);
        }

        public int CompareTo(SpillzWorld otherWorld)
        {
            // Example: a world ending at level 10 sorts before one ending at level 20.
            return levelUpperBound.CompareTo(otherWorld.levelUpperBound);
        }
    }
}
