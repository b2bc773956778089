/*
 * Builds and runs an augmented-reality scene with the Urho engine on ARCore. Start sets up a
 * camera, a light, an ambient zone, a hidden house model, an animated character and background
 * sound. It then speaks an introduction and afterwards hides the character and grows the house.
 * ARCore frame callbacks store the latest frame and set the ambient light from the light estimate.
 * A tap places both models where the tap hits the real world, and a two-finger pinch rescales
 * them. The view model can restart tracking or stop the speech through MessagingCenter.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Com.Google.AR.Core;
using RalroLin.ViewModels;
using Urho;
using Urho.Actions;
using Urho.Audio;
using Urho.Droid;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Urho.Application;
using Color = Urho.Color;
using Frame = Com.Google.AR.Core.Frame;

namespace RalroLin.Droid
{
    public class Game : Application
    {
        public ARCoreComponent ArCore { get; private set; }

        private Viewport _viewport;
        private Zone _zone;
        private Node _houseNode;
        private Node _personNode;
        private Node _soundNode;
        private SoundSource _sound;
        private MonoDebugHud _fps;
        private bool _gammaCorrected;
        /// <summary>
        /// Set by OnUpdate while two fingers are down and cleared on each new touch, so the touch
        /// end that finishes a pinch does not also move the models.
        /// </summary>
        private bool _scaling;
        /// <summary>
        /// Latest ARCore frame, used by OnTouchEnd for hit tests; it stays null until the first
        /// frame update arrives.
        /// </summary>
        private Frame _currentFrame;
        /// <summary>
        /// One token source is shared by every SpeakAsync call, so a single cancel stops whichever
        /// phrase is playing and the ones still queued.
        /// </summary>
        private CancellationTokenSource _cts;

        [Preserve]
        public Game(ApplicationOptions options) : base(options)
        {
            // The view model sends Constants.RestartTracking and Constants.CancelSpeech to these
            // handlers.
            MessagingCenter.Subscribe<AugmentedRealityPageViewModel>(this, Constants.RestartTracking, (o) => { RestartTracking(); });

            MessagingCenter.Subscribe<AugmentedRealityPageViewModel>(this, Constants.CancelSpeech, (o) => { CancelSpeech(); });
        }

        protected override void Start()
        {
            // TaskScheduler.FromCurrentSynchronizationContext below throws when no context is set,
            // so one that posts to the engine's main thread is installed first.
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());

            var scene = new Scene(Context);
            scene.CreateComponent<Octree>();

            _zone = scene.CreateComponent<Zone>();
            _zone.AmbientColor = new Color(1f, 1f, 1f) * 0.2f;

            var cameraNode = scene.CreateChild("Camera");

            var camera = cameraNode.CreateComponent<Camera>();

            var lightNode = cameraNode.CreateChild();

            lightNode.SetDirection(new Vector3(1, -1f, 1));

            var light = lightNode.CreateComponent<Light>();

            light.Range = 10;

            light.LightType = LightType.Directional;

            light.CastShadows = true;

            // Quadruples the shadow map resolution so that shadows from the small models are less
            // blocky.
            Renderer.ShadowMapSize *= 4;

            _viewport = new Viewport(Context, scene, camera, null);

            Renderer.SetViewport(0, _viewport);

            ArCore = scene.CreateComponent<ARCoreComponent>();

            ArCore.ARFrameUpdated += OnARFrameUpdated;

            ArCore.ConfigRequested += ArCore_ConfigRequested;

            ArCore.Run((Camera)null);

            _houseNode = scene.InstantiateXml(ResourceCache.GetFile("Objects/Scene.xml"), new Vector3(0, -0.5f, 0.5f), new Quaternion(180, -90, 180));

            // Scale 0 keeps the house invisible until the intro sequence scales it up to 0.1.
            _houseNode.SetScale(0);

            // The node is kept in a field for tap placement and pinch scaling, and in a local for
            // the intro continuation.
            var personNode = _personNode = scene.CreateChild();

            personNode.Position = new Vector3(0, -0.5f, 0.5f);

            personNode.Rotation = new Quaternion(180, -90, 90);

            personNode.SetScale(0.003f);

            var person = personNode.CreateComponent<AnimatedModel>();

            person.CastShadows = true;

            person.Model = ResourceCache.GetModel("Models/Ch12.mdl");

            person.Material = ResourceCache.GetMaterial("Materials/Ch12_body.xml");

            var animation = personNode.CreateComponent<AnimationController>();

            // Arguments are layer 0, not looped, and a one-second fade-in.
            animation.Play("Animations/ArmatureAction.001.ani", 0, false, 1.0f);

            _soundNode = scene.CreateChild();

            _sound = _soundNode.CreateComponent<SoundSource>();

            _sound.Play(ResourceCache.GetSound("Sounds/buddy.ogg"));

            _sound.Gain = 0.2f;

            // Disabling auto-remove keeps the SoundSource component after playback ends, so Stop
            // can still read _sound.Playing.
            _sound.AutoRemoveMode = AutoRemoveMode.Disabled;

            // Set speech options
            var speechOptions = new SpeechOptions()
            {
                Volume = 0.75f,
                Pitch = 1.0f
            };

            _cts = new CancellationTokenSource();

            // The three phrases run on the thread pool. The first continuation runs on the main
            // thread through MainThreadContext, because it animates scene nodes. ContinueWith
            // without options runs even when the speech was cancelled or faulted, so cancelling
            // skips to the animations.
            Task.Run(async () =>
            {
                await TextToSpeech.SpeakAsync(
                    "Hello there! I'm Albert. Welcome to interactive learning with Augmented Reality.",
                    _cts.Token);

                await TextToSpeech.SpeakAsync("Have you ever wondered if your books could come alive? Well here, they do!",
                    _cts.Token);

                await TextToSpeech.SpeakAsync(
                    "In this activity, we're going to learn about the rooms in a house. Now let's begin!", _cts.Token);

            }).ContinueWith(async (Task t) =>
            {
                await personNode.RunActionsAsync(
                    new MoveBy(1.5f, new Vector3(0, 0, 15)),
                    new Hide()
                );

                await _houseNode.RunActionsAsync(
                    new ScaleTo(1.5f, 0.1f)
                );

            }, TaskScheduler.FromCurrentSynchronizationContext())
            .Unwrap()
            .ContinueWith(async (Task t) =>
            {
                await TextToSpeech.SpeakAsync(
                    "A few pointers though. You can zoom in or out by pinching the screen. You can restart this experience by clicking on the restart button at the top right corner.", _cts.Token);

            });

            Input.TouchBegin += OnTouchBegin;

            Input.TouchEnd += OnTouchEnd;
        }

        protected override void Stop()
        {
            // Stops the sound only if it is still playing, then cancels speech before the engine
            // shuts down.
            if (_sound.Playing)
            {
                _sound.Stop();
            }

            CancelSpeech();

            base.Stop();
        }

        /// <summary>
        /// Horizontal plane finding supplies the surfaces that tap hit tests land on.
        /// Ambient-intensity estimation feeds the zone lighting in OnARFrameUpdated.
        /// LatestCameraImage makes ARCore updates return the newest camera image without blocking.
        /// </summary>
        private void ArCore_ConfigRequested(Config config)
        {
            config.SetPlaneFindingMode(Config.PlaneFindingMode.Horizontal);
            config.SetLightEstimationMode(Config.LightEstimationMode.AmbientIntensity);
            config.SetUpdateMode(Config.UpdateMode.LatestCameraImage);
        }

        private void OnTouchBegin(TouchBeginEventArgs e)
        {
            _scaling = false;
        }

        private void OnTouchEnd(TouchEndEventArgs e)
        {
            if (_scaling) return;

            // results stays null until the first AR frame arrives, so early taps do nothing.
            var results = _currentFrame?.HitTest(e.X, e.Y);
            if (results != null && results.Count > 0)
            {
                // ARCore orders hits nearest first, so the closest surface wins.
                var hit = results[0];
                var pose = hit.HitPose;
                if (_houseNode != null)
                    _houseNode.Position = new Vector3(pose.Tx(), pose.Ty(), -pose.Tz());

                if (_personNode != null)
                    _personNode.Position = new Vector3(pose.Tx(), pose.Ty(), -pose.Tz());
            }
        }

        protected override void OnUpdate(float timeStep)
        {
            // Two touches mean a pinch. The change in finger distance since last frame, divided by
            // 10000, is added to the uniform scale. For example, fingers moving 100 pixels apart
            // raise the scale by 0.01, from 0.1 to 0.11.
            if (Input.NumTouches == 2)
            {
                _scaling = true;

                var touch1 = Input.GetTouch(0);

                var touch2 = Input.GetTouch(1);

                var curDist = IntVector2.Distance(touch1.Position, touch2.Position);

                var prevDist = IntVector2.Distance(touch1.LastPosition, touch2.LastPosition);

                if (_houseNode != null)
                    _houseNode.SetScale(_houseNode.Scale.X + ((curDist - prevDist) / 10000f));

                if (_personNode != null)
                    _personNode.SetScale(_personNode.Scale.X + ((curDist - prevDist) / 10000f));
            }

        }

        private void OnARFrameUpdated(Frame arFrame)
        {
            try
            {
                _currentFrame = arFrame;

                var updatedAnchors = arFrame.UpdatedAnchors;

                var estimate = arFrame.LightEstimate;

                if (_fps != null)
                {
                    _fps.AdditionalText = estimate?.PixelIntensity.ToString("F1");
                }

                // The estimated intensity is halved for ambient light; with no estimate, 0.2 gives
                // 0.1. An intensity of 0.8 gives a grey of 0.4.
                _zone.AmbientColor = new Color(1f, 1f, 1f) * ((estimate?.PixelIntensity ?? 0.2f) / 2);
            }
            catch (Exception) { }
        }

        private void RestartTracking()
        {
            // Pausing then resuming the session restarts tracking; the null checks make this a
            // no-op before Start has created the component.
            ArCore?.Session?.Pause();

            ArCore?.Session?.Resume();
        }

        private void CancelSpeech()
        {
            // Returns when there is no token source yet or it was already cancelled, since a
            // second Cancel is not needed.
            if (_cts?.IsCancellationRequested ?? true)
                return;

            _cts.Cancel();
        }

        // Runs posted continuations on the engine's main thread, where scene nodes are changed.
        private class MainThreadContext : SynchronizationContext
        {
            /// <summary>
            /// Only Post is redirected to the main thread; Send keeps the base behaviour of running
            /// the callback on the caller's thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => InvokeOnMain(() => d(state));
        }
    }
}
