/*
 * Server-tunable tilt control settings: whether tilt is on in endless and challenge modes, the
 * tilt angle limit and strength, and the tutorial repeat counts and duration. AddMappings
 * registers each field with ServerObjectBase under its key name, with a getter lambda and a false
 * flag. The field initialisers supply the starting values.
 */
using Kanga;
using System.Linq.Expressions;

namespace SpillzServerObjects
{
    [System.Serializable]
	public class AccelSettings : ServerObjectBase
	{
        public bool endlessEnabled;
		public bool challengeEnabled;
		public float maxTiltDeviceAngle = 1f;
		public float strength = 6f;
        public int endlessFTUENumTimes = 3;
        public int challengeFTUENumTimes = 3;
        public int tiltFTUEDuration = 4;
        
		protected override void AddMappings()
		{
            AddMapping<bool>("endlessEnabled",				() => endlessEnabled,				false);
            AddMapping<bool>("challengeEnabled",				() => challengeEnabled,				false);
			AddMapping<float>("maxTiltDeviceAngle", 			() => maxTiltDeviceAngle, 			false);
			AddMapping<float>("strength", 						() => strength, 					false);
			AddMapping<int>("endlessFTUENumTimes", 			    () => endlessFTUENumTimes, 			false);
            AddMapping<int>("challengeFTUENumTimes", 			() => challengeFTUENumTimes, 		false);
            AddMapping<int>("tiltFTUEDuration", 			    () => tiltFTUEDuration, 			false);
        }
	}
}
