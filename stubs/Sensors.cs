// Stand-in for the phone's accelerometer (Microsoft.Devices.Sensors). Readings are in m/s². It
// reports a device lying still.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Devices.Sensors
{
    public class AccelerometerFailedException : Exception
    {
    }

    public class AccelerometerReading
    {
        public Vector3 Acceleration { get; set; }
    }

    public class Accelerometer
    {
        public AccelerometerReading CurrentValue { get { return new AccelerometerReading { Acceleration = new Vector3(0, 0, 9.81f) }; } }

        public void Start() { }
    }
}
