/*
 * Pairs a location string with a canShow flag, each bound to a server key of the same name.
 */
using Kanga;
using System;

namespace SpillzServerObjects
{
    [Serializable]
    public class InterstitialLocation : ServerObjectBase
    {
        public string location;
        public bool canShow;

        protected override void AddMappings()
        {
            AddMapping("location", () => location);
            AddMapping("canShow", () => canShow);
        }
    }

}
