/*
 * Owns the full-screen post-processing stage: it creates the shared render targets, the quad
 * geometry and the effect components, and runs them in a fixed order each frame. Initialize must
 * run before anything else, because every other member draws through the stored Device,
 * IndexBuffer and PostProcessQuad. Gameplay code starts timed screen effects (flashes, fades,
 * blurs, desaturation) by pushing curve objects onto parameters of the bloom, blur and radial-blur
 * components, and some also affect rumble, audio volume or game speed. A second group of helpers
 * renders a texture through an effect into a new render target to resize, scale, blur, combine,
 * copy or save it. Changes to the video options rebuild the targets and device settings through
 * GraphicOptionChange.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CydeTia.Gameplay;
using CydeTia.Gameplay.EventSystem;
using CydeTia.Gameplay.Managers;
using CydeTia.GUI;
using CydeTia.Graphics.ThreeDimensional.ParticleSystem.Particles;
using CydeTia.Graphics.ProceduralTextures;
using CydeTia.Graphics.TwoDimensional.StarField;
using CydeTia.Graphics.ThreeDimensional.Models.Primitives;
using CydeTia.Graphics.ThreeDimensional.Models.Satellites;
using CydeTia.Graphics.TwoDimensional.Nebula;
using CydeTia.Graphics.ThreeDimensional.Sprite3D;
using CydeTia.Graphics.ThreeDimensional.VertexStreams;
using CydeTia.Interfaces;
using CydeTia.Util;
using CydeTia.Audio;
using CydeTia.Util.SmartParams;
#endregion

namespace CydeTia.Graphics.PostProcessing
{
  /// <summary>
  /// All state is static and shared, so only one graphics device and one set of targets exist at a
  /// time. Most public members assume Initialize has already set Device.
  /// </summary>
  public static class PostProcessManager
  {
    /// <summary>
    /// Bloom runs last in Draw, and most Play methods adjust its scene and bloom intensity,
    /// saturation and colour parameters.
    /// </summary>
    public static BloomComponent Bloom;  
    public static DistortionComponent Distortion;
    /// <summary>
    /// Several Play methods aim this at a target IAnimated. PlayFeint and PlaySpawnPostProcess can
    /// pass a null target.
    /// </summary>
    public static RadialBlurComponent RadialBlur;
    public static GaussianBlurComponent GaussianBlur;
    public static GodRayComponent GodRay;
    
    
    /// <summary>
    /// Set by Initialize. The draw helpers use it, while ResizeTexture, GenerateMipmaps and
    /// ScaleTexture create their targets on ClientManager.Device instead.
    /// </summary>
    private static GraphicsDevice Device;
    private static GraphicsDeviceManager DeviceManager;
    public static VertexDeclaration VertexDeclaration;
    
    /// <summary>
    /// Set to 1 only after the first Initialize has finished its one-time setup. Later calls skip
    /// that setup, so option handlers are subscribed only once.
    /// </summary>
    private static Int32 _Initialized = 0;

    //Static Buffers for rendering
    public static IndexBuffer IndexBuffer;
    /// <summary>
    /// Four vertices for the two triangles of a full-screen quad. Each DrawIndexedPrimitives call
    /// in this class draws it with 4 vertices and 2 primitives.
    /// </summary>
    public static VertexBuffer PostProcessQuad;

    //Static data for pixel perfect rendering
    public static Vector2 TrueFullResPixelOffset;
    /// <summary>
    /// One texel in UV units at the current back-buffer size. At 1920x1080 this is (1/1920,
    /// 1/1080).
    /// </summary>
    public static Vector2 FullResPixelOffset;
    /// <summary>
    /// At 1920x1080 this is (1/960, 1/540), matching the half-size targets.
    /// </summary>
    public static Vector2 HalfResPixelOffset;
    /// <summary>
    /// At 1920x1080 this is (1/480, 1/270), matching the quarter-size targets.
    /// </summary>
    public static Vector2 FourthResPixelOffset;

    //Setting MostCurrentSceneData will automatically change the FullResTargetToDrawToField returned from the Manager
    //to the target storing the most recent full resolution rendering which may or may not include post processing
    public static RenderTarget2D MostCurrentSceneData
    {
      // Returns the target last recorded as holding the newest full-resolution image.
      get
      {
        return _MostCurrentSceneData;
      }
      set
      {
        // The setter chooses the next write target so that reads and writes never share a texture.
        // Starting from BackBufferTarget or FullResTarget2, the next write goes to FullResTarget.
        // Starting from FullResTarget, it goes to FullResTarget2, so passes ping-pong between the
        // two. A null value sends writes back to BackBufferTarget. Any other target leaves the
        // write target as it was.
        _MostCurrentSceneData = value;
        if (value == BackBufferTarget)
          _FullResTargetToDrawTo = FullResTarget;
        else if (value == FullResTarget)
          _FullResTargetToDrawTo = FullResTarget2;
        else if (value == FullResTarget2)
          _FullResTargetToDrawTo = FullResTarget;
        else if (value == null)
          _FullResTargetToDrawTo = BackBufferTarget;
      }
    }
    /// <summary>
    /// Read-only. Its value changes only through the MostCurrentSceneData setter.
    /// </summary>
    public static RenderTarget2D FullResTargetToDrawTo
    {
      get
      {
        return _FullResTargetToDrawTo;
      }
    }

    private static RenderTarget2D _MostCurrentSceneData;
    private static RenderTarget2D _FullResTargetToDrawTo;
    /// <summary>
    /// The scene target. It is sized to the back buffer and uses its format, depth and multisample
    /// settings. Many helpers switch back to this target after drawing.
    /// </summary>
    public static RenderTarget2D BackBufferTarget;
    /// <summary>
    /// FullResTarget and FullResTarget2 form the ping-pong pair chosen by the MostCurrentSceneData
    /// setter. They have no depth buffer and no multisampling.
    /// </summary>
    private static RenderTarget2D FullResTarget;
    private static RenderTarget2D FullResTarget2;

    /// <summary>
    /// Quarter-size target that DrawGodRayDepth clears to white and fills with occluders.
    /// </summary>
    public static RenderTarget2D GodRayDepthTarget;

    public static RenderTarget2D LastSceneTarget;
    public static RenderTarget2D HalfResTarget;    
    public static RenderTarget2D DistortionTarget;
    public static RenderTarget2D FourthResTarget;
    public static RenderTarget2D FourthResTarget2;

    //Some static debug facilities
    public static Boolean GodRayEnabled = false;   
    /// <summary>
    /// Set to 1 only while DrawGodRayDepth is drawing, and set back to 0 when it ends.
    /// </summary>
    public static Int32 RenderingGodRayDepth = 0;
    public static Effect FullScreenTexture;
    /// <summary>
    /// When not null, Draw shows this texture over the whole back buffer after bloom.
    /// </summary>
    public static Texture2D DebugTexture = null;

    public static SurfaceFormat ProcSFormat = SurfaceFormat.Color;
    public static SurfaceFormat ProcSFormatA = SurfaceFormat.Color;
    /// <summary>
    /// Draw runs the distortion pass only when this is 1 and then resets it to 0. It must therefore
    /// be set again every frame that needs distortion.
    /// </summary>
    public static Int32 DrawDistortion = 0;
    
    //These fields are solely used to determine when a graphic option has changed
    private static Single TimeOfLastGraphicChange;
    /// <summary>
    /// The Last* strings hold the video option values at the last applied change.
    /// GraphicOptionsHaveChanged compares against them.
    /// </summary>
    private static String LastFullScreen;
    private static String LastFSResolution;
    private static String LastWinResolution;
    private static String LastAntiAlias;
    private static String LastVSynch;

    //Used for saving PNG screenshots
    public static String RenderDirectory;
    /// <summary>
    /// Counts saves per name so repeated names get increasing suffixes. It is created together with
    /// RenderDirectory on the first save.
    /// </summary>
    public static Dictionary<String, Int32> RenderNameCount;

    public static Boolean ShouldDrawGodRays
    {
      get
      {
        // Both the debug switch and the "Enable God Rays" video option must be on. Draw and
        // DrawGodRayDepth both check this.
        return GodRayEnabled && OptionsManager.Strings["Video"]["Enable God Rays"] == "On";
      }
    }
    
    /// <summary>
    /// Every call rebuilds all render targets at the current resolution. The buffers, handlers,
    /// components and shader load happen only on the first call. Later calls, such as the one from
    /// GraphicOptionChange, instead refresh bloom and Gaussian blur against the new targets.
    /// </summary>
    public static void Initialize(Game game, GraphicsDeviceManager deviceManager)
    {
      Device     = game.GraphicsDevice;
      DeviceManager = deviceManager;

      // Passing false is also how GraphicOptionChange reads the resolution it stores in
      // AverageResolution.
      Int32 bWidth = OptionsManager.GetXResolution(false);
      Int32 bHeight = OptionsManager.GetYResolution(false);

      // Offsets are computed before the targets so they always match the sizes created below.
      InitPixelOffsets(bWidth, bHeight);

      BackBufferTarget = new RenderTarget2D(Device, bWidth, bHeight, false,
                                            Device.PresentationParameters.BackBufferFormat,
                                            Device.PresentationParameters.DepthStencilFormat,
                                            Device.PresentationParameters.MultiSampleCount,
                                            Device.PresentationParameters.RenderTargetUsage);

      FullResTarget                  = new RenderTarget2D(Device, BackBufferTarget.Width, BackBufferTarget.Height, false, SurfaceFormat.Color,
                                                          DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      FullResTarget2                = new RenderTarget2D(Device, BackBufferTarget.Width, BackBufferTarget.Height, false, SurfaceFormat.Color,
                                                          DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      // Integer division truncates odd sizes: a 1366-wide buffer gives quarter targets 341 wide
      // and half targets 683 wide. The pixel offsets use exact fractions, so they can differ
      // slightly from these sizes.
      GodRayDepthTarget             = new RenderTarget2D(Device, bWidth / 4, bHeight / 4, false, SurfaceFormat.Color,
                                                          Device.PresentationParameters.DepthStencilFormat, Device.PresentationParameters.MultiSampleCount,
                                                          RenderTargetUsage.DiscardContents);

      HalfResTarget                 = new RenderTarget2D(Device, bWidth / 2,bHeight / 2, false, SurfaceFormat.Color,
                                                          DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      // Unlike the other half-size target, this one uses the back buffer's multisample count.
      DistortionTarget              = new RenderTarget2D(Device, bWidth / 2,bHeight / 2, false, SurfaceFormat.Color,
                                                          DepthFormat.None, Device.PresentationParameters.MultiSampleCount, RenderTargetUsage.DiscardContents);

      FourthResTarget               = new RenderTarget2D(Device, bWidth / 4, bHeight / 4, false, SurfaceFormat.Color,
                                                          DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      FourthResTarget2               = new RenderTarget2D(Device, bWidth / 4, bHeight / 4, false, SurfaceFormat.Color,
                                                          DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      if (_Initialized == 0)
      {
        // Records the starting option values so that the first option event can be compared
        // against them.
        SetLastGraphicOptions();

        IndexBuffer = new IndexBuffer(Device, IndexElementSize.ThirtyTwoBits, DrawUtil.QuadIndexInt.Length, BufferUsage.WriteOnly);
        IndexBuffer.SetData(DrawUtil.QuadIndexInt);

        InitPostProcessQuad();

        // These five options are the ones GraphicOptionsHaveChanged compares. Each triggers the
        // same handler, which ignores repeats within one timestamp.
        OptionsManager.StringChanges["Video"]["Fullscreen Resolution"] += GraphicOptionChange;
        OptionsManager.StringChanges["Video"]["Windowed Resolution"]   += GraphicOptionChange;
        OptionsManager.StringChanges["Video"]["Display Mode"]          += GraphicOptionChange;
        OptionsManager.StringChanges["Video"]["Anti Alias Amount"]     += GraphicOptionChange;
        OptionsManager.StringChanges["Video"]["VSynch"]                += GraphicOptionChange;
        
        Bloom               = new BloomComponent(game);
        Distortion          = new DistortionComponent(game);
        RadialBlur          = new RadialBlurComponent(game);
        GaussianBlur        = new GaussianBlurComponent(game);
        GodRay              = new GodRayComponent(game);

        // The transparency manager is initialized here once. Draw and Unload call into its
        // Instance later.
        TransperencyAndDistortionManager.Instance.Initialize(game);

        FullScreenTexture = game.Content.Load<Effect>("Shaders\\PostProcesses\\FullScreenTexture");

        _Initialized = 1;
      }
      else
      {
        // Only these two components are refreshed after a rebuild. The others keep their
        // first-call state.
        Bloom.Refresh();
        GaussianBlur.Refresh();
      }
    }

    private static void InitPostProcessQuad()
    {
      // Holds the vertices in DrawUtil.PostProcessQuad using VertexPostProcess's layout. Every
      // full-screen draw here binds it with the shared 32-bit IndexBuffer.
      PostProcessQuad = new VertexBuffer(Device, VertexPostProcess.VertexDeclaration, DrawUtil.PostProcessQuad.Length, BufferUsage.WriteOnly);
      PostProcessQuad.SetData(DrawUtil.PostProcessQuad);
    }

    private static void InitPixelOffsets(Int32 bWidth, Int32 bHeight)
    {
      Single fbWidth = bWidth;
      Single fbHeight = bHeight;

      // Unlike the others, this uses the default resolution rather than the current one, so it
      // does not change when the options do.
      TrueFullResPixelOffset    = new Vector2(1f / OptionsManager.GetDefaultXResolution(), 1f / OptionsManager.GetDefaultYResolution());
      FullResPixelOffset        = new Vector2(1f / fbWidth, 1f / fbHeight);
      HalfResPixelOffset        = new Vector2(1f / (fbWidth * 0.5f),  1f / (fbHeight * 0.5f));
      FourthResPixelOffset      = new Vector2(1f / (fbWidth * 0.25f), 1f / (fbHeight * 0.25f));
    }

    /// <summary>
    /// Runs one frame of post-processing in a fixed order: transparency and distortion, optional
    /// distortion, Gaussian blur, radial blur, optional god rays, then bloom. Device state is reset
    /// between stages, so each component starts with opaque blending, no depth test and
    /// counter-clockwise culling.
    /// </summary>
    public static void Draw(GameTime gameTime)
    {
      TransperencyAndDistortionManager.Instance.Draw();
      SetDeviceForPostProcessing();

      if (DrawDistortion == 1)
        Distortion.Draw();

      // Reset again after Distortion, because the distortion pass may have changed device state.
      SetDeviceForPostProcessing();

      GaussianBlur.Draw();
      RadialBlur.Draw();
      
      if (ShouldDrawGodRays)
        GodRay.Draw();

      Bloom.Draw(gameTime);

      if (DebugTexture != null)
        DrawFullScreenTexture(DebugTexture);

      // Distortion is requested one frame at a time. See the DrawDistortion field.
      DrawDistortion = 0;
    }
    
    //Explode | Full Stop At Point ( May Require Transparent Render Targets )
    public static void PlayDeathPostProcess(IAnimated target)
    {
      // Each curve's first argument is 1 for multipliers and 0 for deltas. These are the values
      // that leave a parameter unchanged, so every effect here starts from the current look and
      // blends toward its second argument.
      Single dur = 2.75f;
      Bloom.UniformColorAdjustDelta(    new PD_Spline(0f, 1f,            0f, 0, dur));
      // With multipliers going to -1 and saturation deltas to -1, both the scene and the bloom
      // head toward black and grey over the 2.75 duration.
      Bloom.SceneIntensity.AddMultiplier(new PD_Spline(1f, -1f,           0f, 0, dur));
      Bloom.SceneSaturation.AddDelta(    new PD_Spline(0f, -1f,           0f, 0, dur));
      Bloom.BloomIntensity.AddMultiplier(new PD_Spline(1f, -1f,           0f, 0, dur));
      Bloom.BloomSaturation.AddDelta(    new PD_Spline(0f, -1f,           0f, 0, dur));

      RadialBlur.SetActiveRadialBlurData(target, new PD_Spline(1f, .015f, 0f, 0, dur));      
    }

    //Spawn | Full Bloom Full Color | Start In Bloomed Black / Normal | End In Normals
    public static void PlaySpawnPostProcess(IAnimated target, Single duration = 2.75f, bool EGT = true)
    {
      // All five curves share one duration, so the bloom changes finish together. The EGT flag is
      // passed through unchanged to each one.
      Bloom.SceneIntensity.AddDelta(    new PD_Spline(0f,   0.25f, 0f,  0,   duration, egt: EGT));
      Bloom.SceneSaturation.AddDelta(   new PD_Spline(0f,       1f, 0f,  0,   duration, egt: EGT));
      Bloom.BloomIntensity.AddDelta(    new PD_Spline(0f,    0.3f,  0f,  0,   duration, egt: EGT));
      Bloom.BloomSaturation.AddDelta(   new PD_Spline(0f,       1f, 0f,  0,   duration, egt: EGT));
      Bloom.ThresholdPower.AddMultiplier(new PD_Spline(1f,      0f, 0f,  0,   duration, egt: EGT));

      // The bloom changes still run when target is null; only the radial blur is skipped.
      if(target != null)
        RadialBlur.SetActiveRadialBlurData(target, new PD_Spline(1f,   0.01f , 0f, 0,   duration, egt: EGT));
    }

    //Explode | Big Flash in Color | Normal / Desaturate
    public static void PlayLargeExplosionFlash(IAnimated explodeTarget, Single intensity = 1f, Boolean doRadial = true, bool EGT = true)
    {
      // The duration scales with intensity, so intensity 1 lasts 3 and intensity 0.5 lasts 1.5.
      // The radial blur below uses dur * 3, which is 9 at intensity 1.
      Single dur = intensity * 3f;
      Bloom.UniformColorAdjustDelta(    new PD_Ease(0f, 1f, 0f,  0,   dur, egt: EGT, easeFactor: 0.0075f ));
      // Peak deltas scale linearly: at intensity 1, bloom intensity and saturation rise by 2.5 and
      // scene intensity by 0.35.
      Bloom.SceneIntensity.AddDelta(    new PD_Spline(0f,  0.35f * intensity, 0f,  0,   dur, egt: EGT));
      Bloom.SceneSaturation.AddDelta(   new PD_Spline(0f,  0.25f * intensity, 0f,  0,   dur, egt: EGT));
      Bloom.BloomIntensity.AddDelta(    new PD_Spline(0f,  2.5f * intensity, 0f,  0,   dur, egt: EGT));
      Bloom.BloomSaturation.AddDelta(   new PD_Spline(0f,  2.5f * intensity, 0f,  0,   dur, egt: EGT));

      if(doRadial)
        RadialBlur.SetActiveRadialBlurData(explodeTarget, new PD_Lerp(1f,   0.0f , 0f, 0,   dur * 3f, egt: EGT));
    }

    //Closing Bossfight
    public static void PlayFlashWhite(Single duration = 3f)
    {
      // Uses the same eased colour ramp as the start of PlayLargeExplosionFlash, without any of
      // the other bloom changes.
      Bloom.UniformColorAdjustDelta(    new PD_Ease(0f, 1f, 0f,  0,   duration, egt: true, easeFactor: 0.0075f ));
    }

    //Infraverse
    public static void PlayInfraVerse(Single duration, Single transitionTime = 2f)
    {
      // These multipliers start at 0, not 1. The curve's third to fifth arguments here are
      // transitionTime, duration and 0.5.
      Bloom.SceneIntensity.AddMultiplier(new PD_Spline(0f, 2f, transitionTime, duration, 0.5f, egt: true));
      Bloom.SceneSaturation.AddMultiplier(new PD_Spline(0f, -1f, transitionTime, duration, 0.5f, egt: true));

      Bloom.BloomIntensity.AddMultiplier(new PD_Spline(0f, 2f, transitionTime, duration, 0.5f, egt: true));
      Bloom.BloomSaturation.AddMultiplier(new PD_Spline(0f, -1f, transitionTime, duration, 0.5f, egt: true));
    }

    public static void PlayTeleportFlash(Single intensity = 1f)
    {
      // Intensity is also the duration, so intensity 2 doubles both the brightness peaks and how
      // long they last.
      Bloom.SceneIntensity.AddDelta(new PD_Spline(0f, 0.25f * intensity, 0f, 0, intensity));
      Bloom.BloomIntensity.AddDelta(new PD_Spline(0f, 0.675f * intensity, 0f, 0, intensity));
      Bloom.BloomSaturation.AddDelta(new PD_Spline(0f, 0.475f * intensity, 0f, 0, intensity));
    }

    /// <summary>
    /// holdDelegate is passed to every curve, so they all share one hold condition. Multipliers use
    /// Math.Pow(0.35, intensity), giving 0.35 at intensity 1 and about 0.59 at 0.5. Saturation and
    /// colour move toward 1 - intensity, which is 0 at intensity 1.
    /// </summary>
    public static void PlayFadeToBackground(Single toBackDuration, Single toForeDuration, BoolDelegate holdDelegate, Single intensity = 1f, bool egt = false)
    {
      GaussianBlur.BlurAmount.AddDelta(new PD_Spline(0f, intensity, toBackDuration, 0f, toForeDuration, holdDelegate: holdDelegate, egt: egt));
      Bloom.SceneIntensity.AddMultiplier(new PD_Spline(1f, (Single)Math.Pow(0.35f, intensity), toBackDuration, 0f,        toForeDuration, holdDelegate: holdDelegate, egt: egt));
      Bloom.BloomIntensity.AddMultiplier(new PD_Spline(1f, (Single)Math.Pow(0.35f, intensity), toBackDuration, 0f,        toForeDuration, holdDelegate: holdDelegate, egt: egt));
      Bloom.SceneSaturation.AddMultiplier(new PD_Spline(1f, 1f - intensity, toBackDuration, 0f, toForeDuration, holdDelegate: holdDelegate, egt: egt));
      Bloom.BloomSaturation.AddMultiplier(new PD_Spline(1f, 1f - intensity, toBackDuration, 0f, toForeDuration, holdDelegate: holdDelegate, egt: egt));
      Bloom.UniformColorAdjustMultiplier(new PD_Spline(1f,  1f - intensity, toBackDuration, 0f, toForeDuration, holdDelegate: holdDelegate, egt: egt));
    }

    /// <summary>
    /// Like FadeToBlack, but the curves start at the end values 1 and 0 rather than the fade-in
    /// values. The master audio volume multiplier follows the same curve as the picture.
    /// </summary>
    public static void FadeFromBlack(Single fadeTime, Boolean EGT = false)
    {
      Bloom.SceneIntensity.AddMultiplier   (new PD_Spline(1f, 0f, 0f, 0, fadeTime,  egt: EGT));
      Bloom.BloomIntensity.AddMultiplier   (new PD_Spline(1f, 0f, 0f, 0, fadeTime,  egt: EGT));
      Bloom.SceneSaturation.AddMultiplier  (new PD_Spline(1f, 0f, 0f, 0, fadeTime,  egt: EGT));
      Bloom.BloomSaturation.AddMultiplier  (new PD_Spline(1f, 0f, 0f, 0, fadeTime,  egt: EGT));
      Bloom.UniformColorAdjustDelta(       new PD_Spline(0f, -1f,0f, 0, fadeTime,  egt: EGT));

      AudioManager.MasterVolume.AddMultiplier(new PD_Spline(1f, 0f, 0f, 0, fadeTime, egt: EGT));
    }

    /// <summary>
    /// fadeTime is passed as both the third and fifth curve argument, with holdTime between them.
    /// Audio is faded the same way unless doSound is false.
    /// </summary>
    public static void FadeToBlack(Single fadeTime, Single holdTime, Boolean EGT = false, Boolean doSound = true)
    {
      Bloom.SceneIntensity.AddMultiplier   (new PD_Spline(1f, 0f, fadeTime, holdTime, fadeTime,  egt: EGT));
      Bloom.BloomIntensity.AddMultiplier   (new PD_Spline(1f, 0f, fadeTime, holdTime, fadeTime,  egt: EGT));
      Bloom.SceneSaturation.AddMultiplier  (new PD_Spline(1f, 0f, fadeTime, holdTime, fadeTime,  egt: EGT));
      Bloom.BloomSaturation.AddMultiplier  (new PD_Spline(1f, 0f, fadeTime, holdTime, fadeTime,  egt: EGT));
      Bloom.UniformColorAdjustDelta       (new PD_Spline(0f, -1f,fadeTime, holdTime, fadeTime,  egt: EGT));

      if(doSound)
        AudioManager.MasterVolume.AddMultiplier(new PD_Spline(1f, 0f, fadeTime, holdTime, fadeTime, egt: EGT));
    }

    public static void PlayDamageDesaturate(Single intensity = 1f, bool EGT = true)
    {
      // Duration equals intensity. At intensity 1, saturation multipliers go to 0 and the blur
      // delta peaks at 4; at 0.5 they reach 0.5 and 2.
      Single dur = intensity;
      Bloom.SceneSaturation.AddMultiplier(    new PD_Spline(1f,   1f - intensity,           0f, 0, dur, egt: EGT));
      Bloom.BloomSaturation.AddMultiplier(    new PD_Spline(1f,   1f - intensity,           0f, 0, dur, egt: EGT));
      GaussianBlur.BlurAmount.AddDelta(       new PD_Spline(0f,   intensity * 4f,           0f, 0, dur, egt: EGT));
    }

    public static void PlayVisionLoss(Single intensity = 1f, Single periodMultiplier = 1f, bool rumble = true, bool EGT = false)
    {
      // At intensity 1 with periodMultiplier 1, both period and duration are 5. Halving
      // periodMultiplier to 0.5 gives period 2.5 with the same duration of 5.
      Single period = 5f * intensity * periodMultiplier;
      Single dur = 5f * intensity;

      // The waves' last arguments differ: saturation and intensity use 0.5 while blur and rumble
      // use -0.5, with intensity using 3f where the others use 1f.
      Bloom.SaturationDelta(       new PD_Wave(intensity * -0.50f,  0f,  dur,  period, 1f, 0.5f, egt: EGT));
      Bloom.IntensityDelta(        new PD_Wave(intensity * -0.25f,  0f,  dur,  period, 3f, 0.5f, egt: EGT));
      GaussianBlur.BlurAmount.AddDelta( new PD_Wave(intensity *  1.5f,0f,  dur,  period, 1f,-0.5f, egt: EGT));
      if(rumble)
        InputManager.SlowRumble(         new PD_Wave(intensity *  0.33f,0f,  dur,  period, 1f, -0.5f, egt: EGT));
    }

    public static void PlayFeint(IAnimated target = null, Single intensity = 1f, bool rumble = true, bool EGT = false)
    {
      // At intensity 1, attackTime is 0.5, attackHold is 0.5 and fadeTime is 1. Saturation then
      // moves toward 0.65 and intensity toward 0.75, and red gains 0.05.
      Single attackTime = intensity * 0.5f;
      Single attackHold = 0.5f * intensity;
      Single fadeTime = 1f * intensity;
      
      Bloom.SaturationMultiplier(   new PD_Spline(1f, 1f - (intensity * 0.35f),    attackHold, attackTime, fadeTime, egt: EGT));
      Bloom.IntensityMultiplier(    new PD_Spline(1f, 1f - (intensity * 0.25f),    attackHold, attackTime, fadeTime, egt: EGT));
      Bloom.ColorAdjustR.AddDelta(  new PD_Spline(0f, 0.05f * intensity, attackHold, attackTime, fadeTime, egt: EGT));
      // The radial blur is set even when target is null, which is the default.
      RadialBlur.SetActiveRadialBlurData(target,    
                                    new PD_Spline(1f, 0.025f,            attackHold, attackTime, fadeTime, egt: EGT));
      if(rumble)
        InputManager.FastRumble(    new PD_Spline(0f, 0.3f * intensity,  attackHold, attackTime, fadeTime, egt: EGT));
    }

    /// <summary>
    /// Use this overload for a fixed hold time. The other overload ends its hold through
    /// holdDelegate and passes 0 as the hold argument.
    /// </summary>
    public static void PlayTimeSlow(IAnimated target, Single inTime, Single holdTime, Single outTime)
    {
      RadialBlur.SetActiveRadialBlurData(target,  
                                    new PD_Spline(1f, 0.115f,  inTime, holdTime, outTime, egt: true));
      Bloom.SaturationDelta(        new PD_Spline(0f, 0.2f,    inTime, holdTime, outTime, egt: true));
      Bloom.IntensityDelta(         new PD_Spline(0f, 0.15f,   inTime, holdTime, outTime, egt: true));
    }

    /// <summary>
    /// Same effect with a condition-driven hold. The radial blur peak is 0.125 here, against 0.115
    /// in the fixed-time overload.
    /// </summary>
    public static void PlayTimeSlow(IAnimated target, Single inTime, BoolDelegate holdDelegate, Single outTime)
    {
      RadialBlur.SetActiveRadialBlurData(target,  
                                    new PD_Spline(1f, 0.125f,  inTime, 0f, outTime, egt: true, holdDelegate: holdDelegate));
      Bloom.SaturationDelta(        new PD_Spline(0f, 0.2f,    inTime, 0f, outTime, egt: true, holdDelegate: holdDelegate));
      Bloom.IntensityDelta(         new PD_Spline(0f, 0.15f,   inTime, 0f, outTime, egt: true, holdDelegate: holdDelegate));
    }

    public static void PlayValkarosPuppet(IAnimated target)
    {
      Single preburn = 0.5f;
      Single postburn = 1.5f;

      // The delegate captures target, so every curve below holds for as long as target.IsLive()
      // returns 1.
      BoolDelegate bd = delegate() { return target.IsLive() == 1; };

      RadialBlur.SetActiveRadialBlurData(target,  
                                    new PD_Spline(1f,     0.1f,   preburn, 0f, postburn, egt: true, holdDelegate: bd));
      Bloom.SaturationDelta(        new PD_Spline(0f,    0.25f,    preburn, 0f, postburn, egt: true, holdDelegate: bd));
      Bloom.IntensityDelta(         new PD_Spline(0f,    0.25f,   preburn, 0f, postburn, egt: true, holdDelegate: bd));

      // Also slows the game: a -0.5 delta on the game time multiplier, held by the same delegate
      // as the visual curves.
      ClientManager.GameTimeMultiplier.AddDelta(
                                    new PD_Spline(0f,    -0.5f,   preburn, 0f, postburn, egt: true, holdDelegate: bd));

    }

    public static void PlayMohmishAutex()
    {
      // Tint alpha 127 roughly halves the colour shift compared with a fully opaque tint; see
      // PlayAutex.
      PlayAutex(0.8f, new Color(240, 232, 203, 127));
    }

    public static void PlayValoraphimAutex()
    {
      PlayAutex(0.8f, DrawUtil.BrightCIRBlue);
    }

    /// <summary>
    /// Shared by both Autex variants. At intensity 0.8, preBurn is 1.2 and hold is 1.8. Bloom,
    /// colour tint and both rumble motors all use the same curve timing.
    /// </summary>
    private static void PlayAutex(Single intensity, Color tint)
    {
      Single preBurn = intensity * 1.5f;
      Single postBurn = 0f;
      Single hold = 2.25f * intensity;

      // Each channel's shift is the channel byte times OneOver255, times intensity, times the
      // alpha fraction. With A = 127 and intensity 0.8, this factor is about 0.398 times
      // OneOver255.
      var tintIntensity = MathUtil.OneOver255 * intensity * (tint.A / 255.0f);

      Bloom.SceneSaturation.AddDelta(  new PD_Spline(0f, -intensity * 0.5f, preBurn, postBurn, hold, egt: false));
      Bloom.BloomIntensity.AddDelta(   new PD_Spline(0f,            intensity, preBurn, postBurn, hold, egt: false));
      Bloom.BloomSaturation.AddDelta(  new PD_Spline(0f,        intensity *2f, preBurn, postBurn, hold, egt: false));
      // At intensity 0.8 the threshold multiplier moves toward 0.6.
      Bloom.ThresholdPower.AddMultiplier(new PD_Spline(1f, 1.0f - intensity * 0.5f, preBurn, postBurn, hold, egt: false));
      
      Bloom.ColorAdjustR.AddDelta(  new PD_Spline(0f, tint.R * tintIntensity, preBurn, postBurn, hold, egt: false));
      Bloom.ColorAdjustG.AddDelta(  new PD_Spline(0f, tint.G * tintIntensity, preBurn, postBurn, hold, egt: false));
      Bloom.ColorAdjustB.AddDelta(  new PD_Spline(0f, tint.B * tintIntensity, preBurn, postBurn, hold, egt: false));
    
      InputManager.SlowRumble(      new PD_Spline(0f,       intensity * 0.5f, preBurn, postBurn, hold, egt: false));
      InputManager.FastRumble(      new PD_Spline(0f,              intensity, preBurn, postBurn, hold, egt: false));
    }

    public static void DrawGodRayDepth()
    {
      // When god rays are off, nothing is drawn and the bound render target is left unchanged.
      if (ShouldDrawGodRays)
      {
        Device.SetRenderTarget(GodRayDepthTarget);
        RenderingGodRayDepth = 1;
        // Cleared to white, then occluders are drawn into it. The target is cleared through
        // ClientManager.Device while everything else here uses Device.
        ClientManager.Device.Clear(Color.White);
        // The state is set once; each batch below draws with whatever state it sets itself.
        Device.BlendState = BlendState.NonPremultiplied;
        Device.DepthStencilState = DepthStencilState.None;
        Device.RasterizerState = RasterizerState.CullCounterClockwise;

        NebulaManager.Draw("GodRay");

        ParticleBatch.DrawAlphaParticleDepth();
        VStreamBatch.DrawDepth();
        Sprite3DBatch.DrawAlphaDepth();
        
        ClientManager.DrawAttachedModelsDepth();

        TransperencyAndDistortionManager.Instance.DrawAfterImageDepths();
        ClientManager.DrawEntityDepths();
        
        SatelliteManager.DrawPlanetDepths();
        
        ImageSequencer.DrawGodRayDepth();


        // Rebinds the scene target afterwards, so callers must be drawing to BackBufferTarget for
        // this to put things back as they were.
        Device.SetRenderTarget(BackBufferTarget);
        RenderingGodRayDepth = 0;
      }
    }

    public static void DrawFullScreenTexture(Texture2D texture)
    {
      // A null render target selects the device's back buffer, so this texture covers the final
      // frame directly.
      Device.SetRenderTarget(null);

      Device.Indices            = IndexBuffer;
      Device.SetVertexBuffer(PostProcessQuad);
      Device.BlendState         = BlendState.Opaque;
      Device.DepthStencilState  = DepthStencilState.None;
      Device.RasterizerState    = RasterizerState.CullCounterClockwise;

      FullScreenTexture.Parameters["Texture"].SetValue(texture);
      FullScreenTexture.Parameters["PixelOffset"].SetValue(FullResPixelOffset);
      FullScreenTexture.Parameters["Scale"].SetValue(Vector2.One);
      FullScreenTexture.CurrentTechnique.Passes[0].Apply();
      
      // Uses the quad bound above: 4 vertices, 2 triangles, from index 0.
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
    }

    /// <summary>
    /// The render target is left bound afterwards, and the caller must rebind its own.
    /// </summary>
    public static void DrawTextureIntoRenderTarget(Texture2D textureToDraw, RenderTarget2D renderTargetToDrawInto, Vector2 pixelOffset)
    {
      SetDeviceForPostProcessing();
      Device.SetRenderTarget(renderTargetToDrawInto);
      EffectManager.FullScreenPoint.Parameters["Texture"].SetValue(textureToDraw);
      EffectManager.FullScreenPoint.Parameters["PixelOffset"].SetValue(pixelOffset);
      EffectManager.FullScreenPoint.CurrentTechnique.Passes[0].Apply();
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);
    }
    
    /// <summary>
    /// Renders textureToPostProcess through the effect's current technique into a new target of the
    /// same size and format, then returns that target. Callers pick the technique before calling,
    /// as CombineTextures and BlurTexture do. Each call allocates a new target, and
    /// BackBufferTarget is bound again afterwards.
    /// </summary>
    public static Texture2D PostProcessesAndReturnNewTexture(Texture2D textureToPostProcess, Effect postProcessEffect)
    {
      SetDeviceForPostProcessing();

      RenderTarget2D tempRT = new RenderTarget2D(Device, textureToPostProcess.Width, textureToPostProcess.Height, false, textureToPostProcess.Format,
                                                 DepthFormat.None, 0, RenderTargetUsage.DiscardContents);
      
      Device.SetRenderTarget(tempRT);
      postProcessEffect.Parameters["Texture"].SetValue(textureToPostProcess);
      // The pixel offset is one texel of the output: a 512x256 source gives (1/512, 1/256).
      postProcessEffect.Parameters["PixelOffset"].SetValue(new Vector2(1f / tempRT.Width, 1f / tempRT.Height));
      postProcessEffect.CurrentTechnique.Passes[0].Apply();
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

      Device.SetRenderTarget(BackBufferTarget);

      return tempRT;
    }

    /// <summary>
    /// Identical except that the output target uses outputTextureFormat instead of the source
    /// format.
    /// </summary>
    public static Texture2D PostProcessesAndReturnNewTexture(Texture2D textureToPostProcess, Effect postProcessEffect, SurfaceFormat outputTextureFormat)
    {
      SetDeviceForPostProcessing();

      RenderTarget2D tempRT = new RenderTarget2D(Device, textureToPostProcess.Width, textureToPostProcess.Height, false, outputTextureFormat,
                                                 DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      Device.SetRenderTarget(tempRT);
      postProcessEffect.Parameters["Texture"].SetValue(textureToPostProcess);
      postProcessEffect.Parameters["PixelOffset"].SetValue(new Vector2(1f / tempRT.Width, 1f / tempRT.Height));
      postProcessEffect.CurrentTechnique.Passes[0].Apply();
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

      Device.SetRenderTarget(BackBufferTarget);

      return tempRT;
    }

    public static void SetDeviceForPostProcessing()
    {
      Device.Indices            = IndexBuffer;
      Device.SetVertexBuffer(PostProcessQuad);
      Device.BlendState         = BlendState.Opaque;
      Device.DepthStencilState  = DepthStencilState.None;
      Device.RasterizerState    = RasterizerState.CullCounterClockwise;
    }

    /// <summary>
    /// mask supplies the alpha that blends main with secondary through the TwoCombine technique.
    /// The result is a new target the size of main.
    /// </summary>
    public static Texture2D CombineTextures(Texture2D main, Texture2D secondary, Texture2D mask)
    {
      EffectManager.AlphaCombinePoint.Parameters["SecondTexture"].SetValue(secondary);
      EffectManager.AlphaCombinePoint.Parameters["TextureWithAlphaInfo"].SetValue(mask);
      EffectManager.AlphaCombinePoint.CurrentTechnique = EffectManager.AlphaCombinePoint.Techniques["TwoCombine"];
      return PostProcessManager.PostProcessesAndReturnNewTexture(main, EffectManager.AlphaCombinePoint);
    }

    public static Texture2D BlurTexture(Texture2D textureToBlur, Single blurAmount)
    {
      // The kernel length follows the shader's SampleWeights array, so the weights and offsets
      // always fit the effect.
      int sampleCount = EffectManager.GaussianBlurHQ.Parameters["SampleWeights"].Elements.Count;

      float[] kernel = DrawUtil.CreateDoubleSidedGaussianBlurKernel(sampleCount, blurAmount, 1.0f);
      Vector2[] offsets = DrawUtil.CreateSampleOffsets(textureToBlur.Width, textureToBlur.Height, sampleCount);

      EffectManager.GaussianBlurHQ.Parameters["SampleWeights"].SetValue(kernel);
      EffectManager.GaussianBlurHQ.Parameters["SampleOffsets"].SetValue(offsets);

      EffectManager.GaussianBlurHQ.CurrentTechnique = EffectManager.GaussianBlurHQ.Techniques["Horizontal"];
      // A separable blur: the horizontal result is a new target that then feeds the vertical pass,
      // so each call creates two targets.
      Texture2D horizontalBlurred = PostProcessManager.PostProcessesAndReturnNewTexture(textureToBlur, EffectManager.GaussianBlurHQ);
      EffectManager.GaussianBlurHQ.CurrentTechnique = EffectManager.GaussianBlurHQ.Techniques["Vertical"];
      return PostProcessManager.PostProcessesAndReturnNewTexture(horizontalBlurred, EffectManager.GaussianBlurHQ);
    }

    public static Texture2D ResizeTexture(Texture2D textureToResize, Int32 newXResolution, Int32 newYResolution)
    {
      // Sizes below 1 are clamped, so a request of 0x0 yields a 1x1 texture.
      newXResolution = Math.Max(newXResolution, 1);
      newYResolution = Math.Max(newYResolution, 1);

      SetDeviceForPostProcessing();

      RenderTarget2D tempRT = new RenderTarget2D(ClientManager.Device, newXResolution, newYResolution, false, textureToResize.Format,
                                                 DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      Device.SetRenderTarget(tempRT);

      FullScreenTexture.Parameters["Texture"].SetValue(textureToResize);
      FullScreenTexture.Parameters["PixelOffset"].SetValue(new Vector2(1f / tempRT.Width, 1f / tempRT.Height));
      FullScreenTexture.Parameters["Scale"].SetValue(Vector2.One);
      FullScreenTexture.CurrentTechnique.Passes[0].Apply();
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

      Device.SetRenderTarget(BackBufferTarget);

      return tempRT;
    }

    /// <summary>
    /// Copies the texture into a same-sized target created with its mipmap flag set to true. The
    /// full-screen draw fills level 0.
    /// </summary>
    public static Texture2D GenerateMipmaps(Texture2D texture)
    {
      SetDeviceForPostProcessing();

      RenderTarget2D tempRT = new RenderTarget2D(ClientManager.Device, texture.Width, texture.Height, true, texture.Format,
                                                 DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      Device.SetRenderTarget(tempRT);

      FullScreenTexture.Parameters["Texture"].SetValue(texture);
      FullScreenTexture.Parameters["PixelOffset"].SetValue(new Vector2(1f / tempRT.Width, 1f / tempRT.Height));
      FullScreenTexture.Parameters["Scale"].SetValue(Vector2.One);
      FullScreenTexture.CurrentTechnique.Passes[0].Apply();
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

      Device.SetRenderTarget(BackBufferTarget);

      return tempRT;
    }

    /// <summary>
    /// The output keeps the input size. The shader's Scale gets the reciprocals, so scaleY = 1.25
    /// passes 0.8.
    /// </summary>
    public static Texture2D ScaleTexture(Texture2D texture, Single scaleX, Single scaleY)
    {
      SetDeviceForPostProcessing();

      RenderTarget2D tempRT = new RenderTarget2D(ClientManager.Device, texture.Width, texture.Height, false, texture.Format,
                                                 DepthFormat.None, 0, RenderTargetUsage.DiscardContents);

      Device.SetRenderTarget(tempRT);

      FullScreenTexture.Parameters["Texture"].SetValue(texture);
      FullScreenTexture.Parameters["PixelOffset"].SetValue(new Vector2(1f / tempRT.Width, 1f / tempRT.Height));
      FullScreenTexture.Parameters["Scale"].SetValue(new Vector2(1f / scaleX, 1f / scaleY));
      FullScreenTexture.CurrentTechnique.Passes[0].Apply();
      Device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, 4, 0, 2);

      Device.SetRenderTarget(BackBufferTarget);

      return tempRT;
    }

    public static Texture2D FixSpherePoles(Texture2D texture, SpherePrimitive sphere)
    {
      // The stretch grows with fewer rows: 16 HeightSubDivisions give scaleY = 1 + 2/16 = 1.125.
      Texture2D scaled = PostProcessManager.ScaleTexture(texture, 1f, 1f + 2f / sphere.HeightSubDivisions);
      Texture2D smoothMask = PostProcessManager.BlurTexture(SimplexNoiseGenerator.GenerateConstantMap(sphere, texture.Width, texture.Height, 1f), 1f);
      // The blurred constant map is the mask that decides where the stretched copy replaces the
      // original texture.
      return PostProcessManager.CombineTextures(scaled, texture, smoothMask);
    }

    public static void ClearRenderTarget(RenderTarget2D rTarget, Color color)
    {
      Device.SetRenderTarget(rTarget);
      Device.Clear(color);
    }

    /// <summary>
    /// Sets 4 vertex samplers and 16 pixel samplers to PointClamp. An exception stops the loops and
    /// is ignored, so any later slots keep their previous state.
    /// </summary>
    public static void ResetSamplerStates()
    {
      try
      {
        for (Int32 ss = 0; ss < 4; ++ss)
          Device.VertexSamplerStates[ss] = SamplerState.PointClamp;

        for (Int32 ss = 0; ss < 16; ++ss)
          Device.SamplerStates[ss] = SamplerState.PointClamp;
      }
      catch (Exception)
      {

      }
    }

    /// <summary>
    /// The new texture is mipmapped only when the source has more than one level. Every level is
    /// copied through a Color array.
    /// </summary>
    public static Texture2D CopyTexture(Texture2D texture)
    {
      Texture2D newTex = new Texture2D(Device, texture.Width, texture.Height, (texture.LevelCount > 1), texture.Format);
      
      for(Int32 level = 0; level < texture.LevelCount; ++level)
      {
        // Each level halves the size and rounds down, never below 1. For 256x64, level 7 gives
        // 256/128 = 2 by 64/128 = 0.5, which becomes 2x1.
        double wd = texture.Width / Math.Pow(2, level);
        double hd = texture.Height / Math.Pow(2, level);
        int w = wd < 1 ? 1 : (int)wd;
        int h = hd < 1 ? 1 : (int)hd;

        Color[] data = new Color[w * h];
        texture.GetData(level, null, data, 0, data.Length);
        newTex.SetData(level, null, data, 0, data.Length);
      }
      
      return newTex;
    }

    ///<summary>On Windows builds, saves a texture to a timestamped "Ring Runner Renders" folder in MyPictures. Each Unique Saved Name Adds an Incremental Int</summary>
    [System.Diagnostics.Conditional("WINDOWS")]
    public static void SaveTextureAsPNG(Texture2D texture, String name)
    {
      // The first save creates a timestamped folder under MyPictures and the name counter. Later
      // saves reuse both until the program exits.
      if (RenderDirectory == null)
      {
        RenderDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Ring Runner Renders - " + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss"));
        Directory.CreateDirectory(RenderDirectory);
        RenderNameCount = new Dictionary<string, int>();
      }
      // The first save of a name gets suffix 0, and the next gets 1. For example, "map" is saved
      // as map0.png and then map1.png.
      if (!RenderNameCount.ContainsKey(name))
      {
        RenderNameCount.Add(name, 0);
      }
      else
      {
        RenderNameCount[name]++;
      }
      using (FileStream fs = new FileStream(Path.Combine(RenderDirectory, name + RenderNameCount[name] + ".png"), FileMode.Create))
        texture.SaveAsPng(fs, texture.Width, texture.Height);
    }

    /// <summary>
    /// Runs drawLogic into a new multisampled target cleared to baseColor and writes it as PNG to
    /// stream. The target is disposed afterwards, and the caller keeps ownership of the stream.
    /// </summary>
    public static void DrawToPNG(FileStream stream, Int32 width, Int32 height, Color baseColor, VoidDelegate drawLogic, 
                                 SurfaceFormat format = SurfaceFormat.Color, DepthFormat depth = DepthFormat.Depth24)
    {
      RenderTarget2D renderTarget = new RenderTarget2D(PostProcessManager.Device, width, height, false, format, 
                                                       depth, 8, RenderTargetUsage.DiscardContents);
      RenderTarget2D originalRT = MostCurrentSceneData;

      PostProcessManager.Device.SetRenderTarget(renderTarget);
      PostProcessManager.Device.Clear(baseColor);
      drawLogic();
      // Restores MostCurrentSceneData, which may be null, so a null value leaves the device's back
      // buffer bound.
      PostProcessManager.Device.SetRenderTarget(originalRT);
      
      renderTarget.SaveAsPng(stream, width, height);
      renderTarget.Dispose();
    }

    #region Logic

    /// <summary>
    /// Handles changes to any of the five subscribed video options. After applying device settings,
    /// it calls Initialize again, which rebuilds every target at the new size and refreshes bloom
    /// and blur. At 1920x1080, AverageResolution becomes (1920 + 1080) * 0.5 = 1500.
    /// </summary>
    private static void GraphicOptionChange(String s)
    {
      if (!GraphicOptionsHaveChanged())
        return;

      // The new values are recorded before the device changes, so any nested option events in the
      // same step compare equal and return early.
      SetLastGraphicOptions();

      ClientManager.DeviceManager.IsFullScreen = OptionsManager.FullscreenEnabled();
      OptionsManager.DoWindowBorderLogic(ClientManager.Game);

      ClientManager.DeviceManager.PreferredBackBufferWidth = OptionsManager.GetXResolution(true);
      ClientManager.DeviceManager.PreferredBackBufferHeight = OptionsManager.GetYResolution(true);
      // This sets the multisample count on the live presentation parameters before ApplyChanges.
      // Initialize then reads it for BackBufferTarget.
      ClientManager.DeviceManager.GraphicsDevice.PresentationParameters.MultiSampleCount = OptionsManager.GetAntiAliasCount();
      ClientManager.DeviceManager.SynchronizeWithVerticalRetrace = OptionsManager.Strings["Video"]["VSynch"] == "On";
      ClientManager.DeviceManager.ApplyChanges();

      Initialize(ClientManager.Game, ClientManager.DeviceManager);
      ClientManager.AverageResolution = (OptionsManager.GetXResolution(false) + OptionsManager.GetYResolution(false)) * 0.5f;
      StarFieldBatch.Refresh();

      UIManager.RespondToGraphicChange();
    }

    /// <summary>
    /// Returns false when a change was already applied at this same TotalGameTimeSeconds, or when
    /// no relevant option differs. Fullscreen resolution is compared only while fullscreen is on,
    /// and windowed resolution only while it is off.
    /// </summary>
    private static Boolean GraphicOptionsHaveChanged()
    {
      if (TimeOfLastGraphicChange == ClientManager.TotalGameTimeSeconds)
      {
        return false;
      }
      if (LastFullScreen == OptionsManager.Strings["Video"]["Display Mode"])
      {
        if (!OptionsManager.FullscreenEnabled() || LastFSResolution == OptionsManager.Strings["Video"]["Fullscreen Resolution"])
        {
          if (OptionsManager.FullscreenEnabled() || LastWinResolution == OptionsManager.Strings["Video"]["Windowed Resolution"])
          {
            if (LastAntiAlias == OptionsManager.Strings["Video"]["Anti Alias Amount"])
            {
              if (LastVSynch == OptionsManager.Strings["Video"]["VSynch"])
              {
                return false;
              }
            }
          }
        }
      }
      return true;
    }

    /// <summary>
    /// The timestamp stored here lets GraphicOptionsHaveChanged ignore later events that arrive
    /// with the same game time.
    /// </summary>
    private static void SetLastGraphicOptions()
    {
      TimeOfLastGraphicChange = ClientManager.TotalGameTimeSeconds;
      LastFullScreen = OptionsManager.Strings["Video"]["Display Mode"];
      LastFSResolution = OptionsManager.Strings["Video"]["Fullscreen Resolution"];
      LastWinResolution = OptionsManager.Strings["Video"]["Windowed Resolution"];
      LastAntiAlias = OptionsManager.Strings["Video"]["Anti Alias Amount"];
      LastVSynch = OptionsManager.Strings["Video"]["VSynch"];
    }

    /// <summary>
    /// Clears all referenced RenderTargets to black.
    /// </summary>
    public static void Unload()
    {
      // Clears each post-processing target and ends with BackBufferTarget, which stays bound
      // afterwards.
      Device.SetRenderTarget(FullResTarget);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(FullResTarget2);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(GodRayDepthTarget);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(HalfResTarget);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(DistortionTarget);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(FourthResTarget);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(FourthResTarget2);
      Device.Clear(Color.Black);
      Device.SetRenderTarget(BackBufferTarget);
      Device.Clear(Color.Black);
      TransperencyAndDistortionManager.Instance.Unload();
    }

    #endregion
  }
}
