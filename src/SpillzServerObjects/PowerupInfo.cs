/*
 * Server document describing a powerup by name, probability, description and quantity, each field
 * bound to a server key of the same name.
 */
using Kanga;
using System;

namespace SpillzServerObjects
{
    [Serializable]
    public class PowerupInfo: ServerObjectDocument
    {
        public string name;
        public float probability;
        public string description;
		public int quantity;

        protected override void AddMappings()
        {
            AddMapping("name", () => name);
            AddMapping("probability", () => probability);
            AddMapping("description", () => description);
			AddMapping("quantity", () => quantity);
        }
    }
}
