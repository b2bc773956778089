// Stand-in for ARCore's Java binding (Com.Google.AR.Core): the session reports what it is asked; no camera, so frames hold no hits, anchors or light estimate.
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
        public Frame Update() => new Frame();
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

        public IList<HitResult> HitTest(float x, float y)
        {
            Console.WriteLine($"[arcore] hit test {x},{y}");
            return new List<HitResult>();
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
