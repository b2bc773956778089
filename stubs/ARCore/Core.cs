// Stand-in for ARCore's Java binding (Com.Google.AR.Core): the session reports what it is asked; no camera, so frames hold
// no anchors or light estimate, and a hit test meets a level floor 0.5 m below a camera that looks straight ahead.
using System;
using System.Collections.Generic;

namespace Com.Google.AR.Core
{
    public class Session
    {
        public Session(Android.Content.Context context) { Console.WriteLine("[arcore] session"); }
        public bool IsSupported(Config config) => true;
        public void Configure(Config config) => Console.WriteLine($"[arcore] configure {config}");
        public void Resume() => Console.WriteLine("[arcore] resume");
        public void Pause() => Console.WriteLine("[arcore] pause");
        public void Close() => Console.WriteLine("[arcore] close");
        public void SetDisplayGeometry(int rotation, int widthPx, int heightPx) => (width, height) = (widthPx, heightPx);
        public Frame Update() => new Frame(width, height);
        int width, height;
    }

    public class Config
    {
        public enum PlaneFindingMode { Disabled, Horizontal }
        public enum LightEstimationMode { Disabled, AmbientIntensity }
        public enum UpdateMode { Blocking, LatestCameraImage }
        PlaneFindingMode plane = PlaneFindingMode.Horizontal;
        LightEstimationMode light = LightEstimationMode.AmbientIntensity;
        UpdateMode update;

        public Config(Session session) { }
        public void SetPlaneFindingMode(PlaneFindingMode mode) => plane = mode;
        public void SetLightEstimationMode(LightEstimationMode mode) => light = mode;
        public void SetUpdateMode(UpdateMode mode) => update = mode;
        public override string ToString() => $"planes={plane} light={light} update={update}";
    }

    public class Frame
    {
        public ICollection<Anchor> UpdatedAnchors { get; } = new List<Anchor>();
        public LightEstimate LightEstimate => null;
        readonly int width, height;

        internal Frame(int width, int height) => (this.width, this.height) = (width, height);

        // A pinhole camera at the origin looking along -Z, its focal length the display's height in pixels;
        // a point at or above the horizon sees no floor.
        public IList<HitResult> HitTest(float x, float y)
        {
            Console.WriteLine($"[arcore] hit test {x},{y}");
            var hits = new List<HitResult>();
            float focal = height, dx = (x - width / 2f) / focal, dy = -(y - height / 2f) / focal;
            if (dy < 0)
            {
                var distance = -0.5f / dy;
                hits.Add(new HitResult { HitPose = new Pose(new[] { dx * distance, -0.5f, -distance }) });
            }
            return hits;
        }
    }

    public class Anchor { }
    public class LightEstimate { public float PixelIntensity { get; set; } }
    public class HitResult { public Pose HitPose { get; set; } }

    public class Pose
    {
        readonly float[] t;
        public Pose(float[] translation) { t = translation; }
        public float Tx() => t[0];
        public float Ty() => t[1];
        public float Tz() => t[2];
    }
}

namespace Com.Google.AR.Core.Exceptions
{
    public class UnavailableException : Java.Lang.Exception { }
    public class UnavailableArcoreNotInstalledException : UnavailableException { }
    public class UnavailableApkTooOldException : UnavailableException { }
    public class UnavailableSdkTooOldException : UnavailableException { }
}
