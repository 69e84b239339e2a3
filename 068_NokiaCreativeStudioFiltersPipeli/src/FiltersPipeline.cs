/*
 * Drives a photo-editing render chain on a dedicated background thread, while public methods on
 * other threads only record requests and wake that thread. Requests are stored under syncLock in a
 * shared flags struct and a shared adjust-values struct, which the thread copies and clears before
 * each pass. An offline pass renders the source through depth of field or lens blur into one Nv12
 * bitmap, then through auto enhance and the chosen effect into a second. A realtime pass runs
 * clarity and the adjust filters into a third bitmap, then color pop into the Bgra8888 output that
 * goes to the image viewer. LoadAsync builds the bitmaps and renderers these passes use, color pop
 * tools work on copies of the adjust output, and EncodeJpegAsync rebuilds the whole chain at full
 * size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Nokia.CreativeStudio.FiltersPipeline.Effects;
using Nokia.Graphics.Imaging;
using Nokia.ImageViewer.Native;
using Nokia.InteropServices.WindowsRuntime;
using Nokia.Metadata;
using Nokia.Metadata.Interface;
using Nokia_CreativeStudio_Utils_Native;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;

namespace Nokia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// Owns the rendering thread started in the constructor; Dispose only stops it, and the thread
    /// itself disposes the bitmaps and renderers when it exits.
    /// </summary>
    public class FiltersPipeline : IDisposable
    {
        /// <summary>
        /// Multiplies every clarity value before it reaches ClarityEffect2, in both preview and
        /// export; a slider value of 1.0 becomes level 0.8.
        /// </summary>
        private const double ClarityScalingFactor = 0.8;

        /// <summary>
        /// Raised at most once per LoadAsync, on the pipeline thread, after the first realtime
        /// frame has been uploaded.
        /// </summary>
        public event EventHandler FirstFrameIsProcessed;
        /// <summary>
        /// Raised inside the image viewer's BeginInvoke callback each time a realtime frame reaches
        /// the viewer.
        /// </summary>
        public event EventHandler ProcessingIsReady;

        /// <summary>
        /// Volatile because public setters replace these references while the pipeline thread reads
        /// them during a pass.
        /// </summary>
        volatile EffectType _effect;
        volatile BlurEffectInfo _blurEffect = new BlurEffectInfo();
        volatile ColorPopEffectInfo _colorpopEffectInfo = new ColorPopEffectInfo();
        volatile DepthOfFieldEffectInfo _dofEffect;
        /// <summary>
        /// Original encoded bytes; EncodeJpegAsync and InitializeSegmenters build fresh sources
        /// from them.
        /// </summary>
        byte[] _imageSourceBytes;
        /// <summary>
        /// Source built over the stored bytes, read by the preview blur and depth-of-field renders.
        /// </summary>
        BufferImageSource _imageSource;
        BitmapRenderer _colorPopPipelineRenderer;

        BitmapRenderer _adjustPipelineRenderer;
        BitmapRenderer _effectsPipelineRenderer;
        BitmapRenderer _blurRenderer;
        BitmapRenderer _dofRenderer;
        BitmapRenderer _clarityRenderer;

        public bool DofEffectIsActive { get { return _dofEffect != null && _dofEffect.IsActive; } }
        public DepthOfFieldEffectInfo DofEffect { get { return _dofEffect; } }

        /// <summary>
        /// Receives the effects pass and feeds clarity or the adjust filters.
        /// </summary>
        Bitmap _filterRenderingOutputImage;
        /// <summary>
        /// Receives the blur or depth-of-field render and feeds the effects pass; it keeps its last
        /// content when a pass renders neither.
        /// </summary>
        Bitmap _moduleRenderingOutputImage;

        /// <summary>
        /// Result of the adjust filters, read by color pop and by every CopyAdjustOutput caller;
        /// writes and copies are serialized by adjustOutputLock.
        /// </summary>
        Bitmap _adjustOutputImage;
        /// <summary>
        /// Shared between setters and the pipeline thread under syncLock; the thread renders from
        /// its own copy.
        /// </summary>
        readonly AdjustValuesStruct _adjustValues = new AdjustValuesStruct();
        readonly ProcessingFlagsStruct _processingFlags = new ProcessingFlagsStruct();
        /// <summary>
        /// syncLock guards the flags and adjust values and is the monitor the pipeline thread waits
        /// on; responseLock carries the upload handshake; adjustOutputLock covers the adjust output
        /// and the clarity and color pop objects.
        /// </summary>
        readonly object syncLock = new object();
        readonly object responseLock = new object();
        readonly object adjustOutputLock = new object();
        /// <summary>
        /// Cancelled by Dispose; every wait and render on the pipeline thread watches its token.
        /// </summary>
        CancellationTokenSource _cancellationSource = new CancellationTokenSource();

        /// <summary>
        /// Bgra8888 frame shown by the viewer; the pipeline thread waits for each upload before
        /// rendering into it again.
        /// </summary>
        Bitmap _outputBitmap;
        Bitmap _clarityOutputImage;
        /// <summary>
        /// Adjust filter instances reused across realtime passes; their levels are changed in place
        /// instead of rebuilding them.
        /// </summary>
        CurvesFilter _brightnessFilter;
        TemperatureAndTintFilter _colorToneFilter;
        CSVibranceFilter _csVibranceFilter;
        CurvesFilter _shadowsFilter;
        Mask2GrayEffectNative _colorPopEffect;

        ClarityEffect2 _clarityEffect;

        public ColorPopEffectInfo ColorPopEffectInfo { get { return _colorpopEffectInfo; } }

        /// <summary>
        /// Created by InitializeSegmenters; CreateDepthOfFieldEffectWithSegmentationAsync needs it.
        /// </summary>
        InteractiveForegroundSegmenter _dofInitialSegmenter;

        readonly IImageViewer _imageViewer;
        readonly EffectsManager _effectsManager;

        IImageProvider _adjustPipeline;
        IImageProvider _colorPopPipeline;

        /// <summary>
        /// Pipeline size derived from metadata; every intermediate bitmap and the color pop mask
        /// are sized from it.
        /// </summary>
        Size _trimmedImageSize;

        /// <summary>
        /// Preload started for the current clarity effect; cancelled when a new clarity effect
        /// replaces it.
        /// </summary>
        IAsyncAction _clarityPreloadAsyncAction;
        /// <summary>
        /// Set by the viewer callback to release the pipeline thread waiting on responseLock.
        /// </summary>
        volatile bool _wasUploaded;
        /// <summary>
        /// One-shot markers consumed by the next pass to decide whether the clarity stage must be
        /// rebuilt.
        /// </summary>
        volatile bool _effectChanged;
        volatile bool _firstFrameIsProcessed;
        bool _wasDisposed;
        volatile bool _autoEnhanceChanged;
        volatile bool _autoEnhance;

        /// <summary>
        /// Starts the pipeline thread at once; it blocks on syncLock until a setter pulses. A pass
        /// requested before LoadAsync finds no renderers or filters and is dropped by the catch in
        /// PipelineProcessing.
        /// </summary>
        public FiltersPipeline(ImageViewerD3D.ImageViewerControl imageViewer)
        {
            _effectsManager = new EffectsManager();
            _imageViewer = imageViewer.AsImageViewer();
            var pipelineThread = new Thread(PipelineProcessing) { Name = "Pipeline Processing" };
            pipelineThread.Start();
        }

        /// <summary>
        /// Both dimensions come from _trimmedImageSize, which ShowPreviewAsync swaps for rotated
        /// images and LoadAsync does not.
        /// </summary>
        public double OutputWidth
        {
            get { return _trimmedImageSize.Width; }
        }

        public double OutputHeight
        {
            get { return _trimmedImageSize.Height; }
        }

        /// <summary>
        /// Shows a quick render of the image without the pipeline: the whole source goes into a
        /// Bgra8888 bitmap at the trimmed size, swapped when metadata reports rotation, and the
        /// viewer callback disposes that bitmap after taking it.
        /// </summary>
        public async Task ShowPreviewAsync(byte[] data)
        {
            ThrowIfDisposed();
            _imageSourceBytes = data;
            _imageSource = new BufferImageSource(data.AsBuffer());
            _trimmedImageSize = CalculateImageSize(data);
            if (MetadataService.GetMetadata().IsRotated)
                _trimmedImageSize = SwitchWidthAndHeight(_trimmedImageSize);
            var previewBitmap = new Bitmap(_trimmedImageSize, ColorMode.Bgra8888);
            using (var renderer = new BitmapRenderer(_imageSource, previewBitmap))
            {
                await renderer.RenderAsync().AsTask().ConfigureAwait(false);
            }
            UploadTextureToImageViewer(previewBitmap);
        }

        /// <summary>
        /// For example 800 x 600 becomes 600 x 800.
        /// </summary>
        private Size SwitchWidthAndHeight(Size size)
        {
            return new Size(size.Height, size.Width);
        }

        /// <summary>
        /// Prepares every preview stage for a new image, reusing intermediate bitmaps only when
        /// their size is unchanged and rebuilding all renderers. Nothing is rendered here; the
        /// stages stay idle until the pipeline thread runs a pass.
        /// </summary>
        public async Task LoadAsync(byte[] jpegBuffer)
        {
            ThrowIfDisposed();
            // Lets FirstFrameIsProcessed fire again for the new image.
            _firstFrameIsProcessed = false;
            _imageSourceBytes = jpegBuffer;
            _imageSource = new BufferImageSource(jpegBuffer.AsBuffer());
            _trimmedImageSize = CalculateImageSize(jpegBuffer);
            CreateOutputBitmap(_trimmedImageSize);
            if (_filterRenderingOutputImage == null || _filterRenderingOutputImage.Dimensions != _trimmedImageSize)
            {
                _filterRenderingOutputImage = new Bitmap(_trimmedImageSize, ColorMode.Nv12);
            }

            if (_moduleRenderingOutputImage == null || _moduleRenderingOutputImage.Dimensions != _trimmedImageSize)
            {
                _moduleRenderingOutputImage = new Bitmap(_trimmedImageSize, ColorMode.Nv12);
            }

            if (_adjustOutputImage == null || _adjustOutputImage.Dimensions != _trimmedImageSize)
            {
                _adjustOutputImage = new Bitmap(_trimmedImageSize, ColorMode.Nv12);
            }

            // Color pop reads the adjust output and writes _outputBitmap, which CreateOutputBitmap
            // has just sized.
            CreateColorPopPipeline(new BitmapImageSource(_adjustOutputImage));
            // The filters must exist before CreateAdjustPipeline puts them into its FilterEffect.
            CreateAdjustFilters();
            CreateAdjustPipeline(new BitmapImageSource(_filterRenderingOutputImage));
            // Effects stage: module bitmap in, filter bitmap out, rendered at the filter bitmap's
            // size.
            _effectsPipelineRenderer = new BitmapRenderer(await CreateEffectsPipeline(CreationPolicy.NewOrExistingInstance,
                                                                                      new BitmapImageSource(_moduleRenderingOutputImage), _filterRenderingOutputImage.Dimensions).ConfigureAwait(false), 
                                                          _filterRenderingOutputImage);

            // Blur and depth of field both read the source and write the same module bitmap; a
            // pass renders only one of them.
            _blurRenderer = new BitmapRenderer(CreateBlurEffectFilter(_imageSource), _moduleRenderingOutputImage);
            _dofRenderer = new BitmapRenderer(CreateDepthOfFieldEffect(_imageSource, false), _moduleRenderingOutputImage)
            {
                Size = _trimmedImageSize
            };
        }

        /// <summary>
        /// Metadata size passed through ImageUtils.TrimImageSizeForPipeline; the result sizes every
        /// preview bitmap.
        /// </summary>
        static Size CalculateImageSize(byte[] data)
        {
            Size imageSize = MetadataService.GetImageSize(data);
            return ImageUtils.TrimImageSizeForPipeline(imageSize);
        }

        void CreateAdjustFilters()
        {
            _csVibranceFilter = CreateVibranceFilter();
            _shadowsFilter = CreateShadowsFilter();
            _brightnessFilter = CreateBrightnessFilter();
            _colorToneFilter = CreateColorToneFilter();
        }

        /// <summary>
        /// Returns the source unchanged when depth of field is inactive, so callers can always
        /// chain the result.
        /// </summary>
        IImageProvider CreateDepthOfFieldEffect(IImageProvider source, bool isPreview)
        {
            if (DofEffectIsActive)
            {
                return EffectsManager.CreateDepthOfFieldEffect(source, _dofEffect, isPreview);
            }
            return source;
        }

        /// <summary>
        /// Stores the level truncated to an unsigned integer (3.7 becomes 3) and requests a preview
        /// depth-of-field pass, which also clears any blur. Expects a depth-of-field effect to be
        /// set already.
        /// </summary>
        public void UpdateDepthOfFieldEffectBlurLevel(double blurLevel)
        {
            ThrowIfDisposed();
            _dofEffect.BlurLevel = (uint)blurLevel;
            SetDepthOfFieldEffectToPipelineProcessing(true);
        }

        /// <summary>
        /// Replaces the depth-of-field settings and computes a new foreground mask: the scribbles
        /// become the segmenter's annotations, the segmenter renders into a 16-bit-per-channel
        /// bitmap, and that bitmap becomes the effect's mask before a preview pass is requested.
        /// </summary>
        public async Task CreateDepthOfFieldEffectWithSegmentationAsync(DepthOfFieldEffectInfo effectInfo)
        {
            ThrowIfDisposed();

            // Allocated at the trimmed size so the mask lines up with the preview bitmaps.
            var segmentationMask = new Bitmap(_trimmedImageSize, ColorMode.Rgba16161616);

            _dofEffect = effectInfo;
            _dofInitialSegmenter.AnnotationsSource = new BitmapImageSource(_dofEffect.Scribbles.AsBitmap());

            using (var renderer = new BitmapRenderer
            {
                Bitmap = segmentationMask,
                Source = _dofInitialSegmenter
            })
            {
                await renderer.RenderAsync().AsTask().ConfigureAwait(false);
            }

            // The mask checked here belongs to the effectInfo just assigned, so any mask it
            // already carried is released before it is replaced.
            if (_dofEffect.SegmentationMask != null)
            {
                _dofEffect.SegmentationMask.Dispose();
            }
            _dofEffect.SegmentationMask = segmentationMask;
            _dofEffect.ResetSegmentationColors();
            SetDepthOfFieldEffectToPipelineProcessing(true);
        }

        /// <summary>
        /// Converts a copy of the adjust output to a WriteableBitmap; working on the copy lets the
        /// pipeline thread keep writing the shared bitmap.
        /// </summary>
        public async Task<WriteableBitmap> GetAdjustOutput()
        {
            var adjustedOutput = new WriteableBitmap((int)_trimmedImageSize.Width, (int)_trimmedImageSize.Height);
            
            using (Bitmap clonedOutput = CopyAdjustOutput())
            using (var renderer = new WriteableBitmapRenderer(new BitmapImageSource(clonedOutput), adjustedOutput))
            {
                await renderer.RenderAsync();
            }

            return adjustedOutput;
        }

        /// <summary>
        /// Renders the adjust output through the gray mask effect using an all-ones mask, one byte
        /// for each entry of the current color pop mask, at the trimmed width.
        /// </summary>
        public async Task<WriteableBitmap> CreateGrayImageAsync()
        {
            ThrowIfDisposed();

            var targetMask = new byte[_colorpopEffectInfo.PixelMask.Length];
            for (var i = 0; i < targetMask.Length; i++)
            {
                targetMask[i] = 1;
            }

            var adjustedOutput = new WriteableBitmap((int)_trimmedImageSize.Width, (int)_trimmedImageSize.Height);

            using (Bitmap clonedOutput = CopyAdjustOutput())
            using (var colorPopEffect = new Mask2GrayEffectNative(targetMask, (int)_trimmedImageSize.Width))
            using (var pipeline = new DelegatingEffect(new BitmapImageSource(clonedOutput), colorPopEffect))
            using (var renderer = new WriteableBitmapRenderer(pipeline, adjustedOutput))
            {
                await renderer.RenderAsync();
            }

            return adjustedOutput;
        }

        /// <summary>
        /// Builds the effects stage: optional auto enhance first, then the selected effect. The
        /// effect receives the full metadata image size and the requested render size; a zero or
        /// negative render width or height throws.
        /// </summary>
        Task<IImageProvider> CreateEffectsPipeline(CreationPolicy creationPolicy, IImageProvider source, Size renderSize)
        {
            if (renderSize.Width <= 0 || renderSize.Height <= 0)
            {
                throw new ArgumentException("Invalid size", "renderSize");
            }
            IImageMetadata metadata = MetadataService.GetMetadata();
            IImageProvider scaledFilter = CreateAutoEnhanceFilter(source);
            return CreateEffectFilter(creationPolicy, scaledFilter, metadata.ImageSize, renderSize);
        }

        /// <summary>
        /// Maps the blur type to a lens blur shape over the trimmed size; NoBlur passes the
        /// provider through and any other type throws.
        /// </summary>
        IImageProvider CreateBlurEffectFilter(IImageProvider imageProvider)
        {
            switch (_blurEffect.BlurType)
            {
                case BlurEffectType.NoBlur:
                    return imageProvider;
                case BlurEffectType.Circular:
                    return EffectsManager.GetBlurEffectUsingLens(imageProvider, BlurRegionShape.Circular,
                                                      _blurEffect.BlurLevel, _blurEffect.BlurArea, _trimmedImageSize);
                case BlurEffectType.TiltShift:
                    return EffectsManager.GetBlurEffectUsingLens(imageProvider, BlurRegionShape.Linear,
                                                      _blurEffect.BlurLevel, _blurEffect.BlurArea, _trimmedImageSize);
                default:
                    throw new NotImplementedException("Effect is not implemented");
            }
        }

        /// <summary>
        /// Picks the effect class for the current effect type and lets the EffectsManager build it
        /// with the given creation policy; NoEffect returns the input as an already completed task,
        /// and an unhandled value throws.
        /// </summary>
        Task<IImageProvider> CreateEffectFilter(CreationPolicy creationPolicy, IImageProvider imageProvider, Size imageSize, Size renderSize)
        {
            switch (_effect)
            {
                case EffectType.NoEffect:
                    return Task.FromResult(imageProvider);
                case EffectType.BlackAndWhiteEffect:
                    return _effectsManager.ApplyEffectAsync<BWloEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.IndoorEffect:
                    return _effectsManager.ApplyEffectAsync<IndoorEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.RetrotoneEffect:
                    return _effectsManager.ApplyEffectAsync<RetrotoneEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.SunsetEffect:
                    return _effectsManager.ApplyEffectAsync<SunsetEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.VividEffect:
                    return _effectsManager.ApplyEffectAsync<VividEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.WarmCaressEffect:
                    return _effectsManager.ApplyEffectAsync<LoSatWarmEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.RetroCoolEffect:
                    return _effectsManager.ApplyEffectAsync<CrossProcessColdEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.BlackWhiteStrongEffect:
                    return _effectsManager.ApplyEffectAsync<BWHiEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.BlackWhiteAntiqueEffect:
                    return _effectsManager.ApplyEffectAsync<BWCopperEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                case EffectType.NightlifeEffect:
                    return _effectsManager.ApplyEffectAsync<NeonEffect>(creationPolicy, imageProvider, imageSize, renderSize);
                default:
                    throw new NotImplementedException("Effect is not implemented");
            }
        }

        /// <summary>
        /// Replaces every setting in one step and requests an offline pass; depth of field is
        /// redone only when dofInfo is active. dofInfo must not be null, since its IsActive is read
        /// at once. Clarity and color pop objects are disposed so the next realtime pass rebuilds
        /// them; no realtime pass is requested here.
        /// </summary>
        public void RefreshParameters(double vibranceValue, double shadowsValue, double brightnessValue, double clarityValue, double colortoneValue,
                                      DepthOfFieldEffectInfo dofInfo, BlurEffectInfo blurInfo, bool autoInhance, EffectType effectType, ColorPopEffectInfo colorpopInfo)
        {
            ThrowIfDisposed();
            lock (syncLock)
            {
                _dofEffect = dofInfo;
                _blurEffect = blurInfo;

                _autoEnhance = autoInhance;
                _effect = effectType;

                _adjustValues.Update(vibranceValue, shadowsValue, brightnessValue, clarityValue, colortoneValue);
                // If the color pop mask size check throws, the settings above have already been
                // replaced but no pass is requested.
                RefreshColorPop(colorpopInfo);

                _processingFlags.ProcessOffline = true;
                _processingFlags.ProcessDepthOfField = _dofEffect.IsActive;

                // Taken inside syncLock so these objects are not disposed while a realtime pass is
                // rendering with them.
                lock (adjustOutputLock)
                {
                    Utils.SafeDisposeAndNull(ref _clarityEffect);
                    Utils.SafeDisposeAndNull(ref _clarityRenderer);

                    Utils.SafeDisposeAndNull(ref _colorPopEffect);
                }

                Monitor.Pulse(syncLock);
            }
        }

        /// <summary>
        /// Allocates a fresh mask sized to the current image, then copies the incoming mask into it
        /// or resets the info when there is none. A mask of another length throws instead of being
        /// copied.
        /// </summary>
        private void RefreshColorPop(ColorPopEffectInfo colorpopInfo)
        {
            CreateColorPopMask();
            _colorpopEffectInfo.ButtonStates = colorpopInfo.ButtonStates;
            if (colorpopInfo.HasMask)
            {
                if (_colorpopEffectInfo.PixelMask.Length != colorpopInfo.PixelMask.Length)
                {
                    throw new Exception("Color pop pixel mask size is invalid!");
                }
                _colorpopEffectInfo.CopyToMaskData(colorpopInfo.PixelMask);
            }
            else
            {
                _colorpopEffectInfo.Reset();
            }
        }

        /// <summary>
        /// Requests only a realtime pass: the adjust filters run again over the last effects output
        /// without redoing blur, depth of field or effects.
        /// </summary>
        public void Adjust(double vibranceValue, double shadowsValue, double brightnessValue, double clarityValue, double colortoneValue)
        {
            ThrowIfDisposed();
            lock (syncLock)
            {
                _adjustValues.Update(vibranceValue, shadowsValue, brightnessValue, clarityValue, colortoneValue);
                _processingFlags.ProcessRealtime = true;
                Monitor.Pulse(syncLock);
            }
        }

        /// <summary>
        /// Auto enhance changes the input of the effects stage, so both passes are requested and
        /// the clarity source is marked for rebuild.
        /// </summary>
        public void SetAutoEnhance(bool value, double vibranceValue, double shadowsValue, double brightnessValue, double clarityValue, double colortoneValue)
        {
            lock (syncLock)
            {
                _processingFlags.ProcessOffline = true;
                _processingFlags.ProcessRealtime = true;
                _adjustValues.Update(vibranceValue, shadowsValue, brightnessValue, clarityValue, colortoneValue);
                _autoEnhance = value;
                _autoEnhanceChanged = true;
                Monitor.Pulse(syncLock);
            }
        }

        /// <summary>
        /// Requests an offline pass with the new effect; the changed flag makes the next realtime
        /// pass rebuild clarity. Frames reach the viewer only from a realtime pass.
        /// </summary>
        public void SetEffect(EffectType effect)
        {
            lock (syncLock)
            {
                _processingFlags.ProcessOffline = true;
                _effect = effect;
                _effectChanged = true;
                Monitor.Pulse(syncLock);
            }
        }

        /// <summary>
        /// Blur and depth of field exclude each other, so setting a blur replaces the
        /// depth-of-field info with a fresh one. The blur branch runs inside the offline pass, so
        /// it renders only when an offline request is pending in the same snapshot.
        /// </summary>
        public void SetBlurEffect(BlurEffectInfo blurEffectInfo)
        {
            lock (syncLock)
            {
                _processingFlags.ProcessBlur = true;
                _blurEffect = blurEffectInfo;
                _dofEffect = new DepthOfFieldEffectInfo();
                Monitor.Pulse(syncLock);
            }
        }

        /// <summary>
        /// Counterpart of SetBlurEffect: requests depth of field and replaces the blur with a fresh
        /// BlurEffectInfo; isPreview reaches the effect builder on the next pass.
        /// </summary>
        public void SetDepthOfFieldEffectToPipelineProcessing(bool isPreview)
        {
            lock (syncLock)
            {
                _processingFlags.ProcessDepthOfField = true;
                _processingFlags.ProcessDepthOfFieldAsPreview = isPreview;
                _blurEffect = new BlurEffectInfo();
                Monitor.Pulse(syncLock);
            }
        }

        /// <summary>
        /// Body of the pipeline thread. A failed pass is swallowed and the loop starts another;
        /// once cancellation is requested, exceptions leave the loop and the finally block disposes
        /// every field on this thread.
        /// </summary>
        void PipelineProcessing()
        {
            // Captured once, because DisposeFields later disposes the token source.
            var cancellationToken = _cancellationSource.Token;
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        DoPipelineProcessing(cancellationToken);
                    }
                    catch (Exception) when (!cancellationToken.IsCancellationRequested)
                    {
                        // Only the pass that failed is lost; the thread waits for the next request.
                    }
                }
            }
            catch (Exception)
            {
                /*ignored*/
            }
            finally
            {
                DisposeFields();
            }
        }

        /// <summary>
        /// Runs passes until cancelled. Each pass waits for a pulse unless a realtime request is
        /// already pending, copies and clears the shared flags and values, then runs the offline
        /// stages before the realtime stages.
        /// </summary>
        void DoPipelineProcessing(CancellationToken cancellationToken)
        {
            // Local copies reused for every pass, so rendering reads stable values without holding
            // syncLock.
            var adjustValues = new AdjustValuesStruct();
            var processingFlags = new ProcessingFlagsStruct();
            while (!cancellationToken.IsCancellationRequested)
            {
                lock (syncLock)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (!_processingFlags.ProcessRealtime)
                    {
                        // Woken by a setter's Pulse or by Dispose.
                        Monitor.Wait(syncLock);
                    }
                }
                bool resetClaritySource;
                lock (syncLock)
                {
                    _processingFlags.CopyTo(processingFlags);
                    _processingFlags.Reset();
                    // Clarity must be rebuilt whenever anything upstream of the filter bitmap
                    // changed: auto enhance, the effect, depth of field or blur.
                    resetClaritySource = _autoEnhanceChanged || _effectChanged || processingFlags.ProcessDepthOfField || processingFlags.ProcessBlur;
                    _autoEnhanceChanged = false;
                    _effectChanged = false;
                    _adjustValues.CopyTo(adjustValues);
                }

                cancellationToken.ThrowIfCancellationRequested();
                if (processingFlags.ProcessOffline)
                {
                    // Depth of field wins when both flags are set; either way the result lands in
                    // the module bitmap.
                    if (processingFlags.ProcessDepthOfField)
                    {
                        _dofRenderer.Source = CreateDepthOfFieldEffect(_imageSource, processingFlags.ProcessDepthOfFieldAsPreview);
                        _dofRenderer.RenderAsync().AsTask(cancellationToken).Wait();
                    }
                    else if (processingFlags.ProcessBlur)
                    {
                        _blurRenderer.Source = CreateBlurEffectFilter(_imageSource);
                        _blurRenderer.RenderAsync().AsTask(cancellationToken).Wait();
                    }
                    // The effects stage is rebuilt every offline pass so a new effect or auto
                    // enhance setting takes hold; its output goes to the filter bitmap.
                    Task<IImageProvider> effectsPipelineTask = CreateEffectsPipeline(CreationPolicy.NewOrExistingInstance, new BitmapImageSource(_moduleRenderingOutputImage), _effectsPipelineRenderer.Bitmap.Dimensions);
                    effectsPipelineTask.Wait();
                    _effectsPipelineRenderer.Source = effectsPipelineTask.Result;
                    _effectsPipelineRenderer.RenderAsync().AsTask(cancellationToken).Wait();
                }
                cancellationToken.ThrowIfCancellationRequested();
                if (processingFlags.ProcessRealtime)
                {
                    // Levels are set on the reused filter instances; the adjust pipeline rebuilt
                    // below picks them up.
                    _csVibranceFilter.Level = adjustValues.vibrance;
                    _shadowsFilter.SetCurve(EffectsManager.GenerateShadowsCurve(adjustValues.shadows));
                    _brightnessFilter.SetCurve(EffectsManager.GenerateBrightnessCurve(adjustValues.brightness));
                    _colorToneFilter.Temperature = adjustValues.colorTone;

                    // Held while the adjust and output bitmaps are written, so CopyAdjustOutput
                    // and RefreshParameters never see them mid-render.
                    lock (adjustOutputLock)
                    {
                        // Nonzero clarity inserts the clarity render between the filter bitmap and
                        // the adjust filters; zero feeds the filter bitmap straight in.
                        if (adjustValues.clarity != 0)
                        {
                            AddClarityToAdjustPipeline(adjustValues.clarity, resetClaritySource).Wait();
                        }
                        else
                        {
                            CreateAdjustPipeline(new BitmapImageSource(_filterRenderingOutputImage));
                        }
                        _adjustPipelineRenderer.RenderAsync().AsTask(cancellationToken).Wait();

                        CreateColorPopPipeline(new BitmapImageSource(_adjustOutputImage));
                        _colorPopPipelineRenderer.RenderAsync().AsTask(cancellationToken).Wait();
                    }

                    // Upload handshake: cleared here, set by the viewer callback, and waited for,
                    // so the next pass does not render into _outputBitmap before the viewer has
                    // taken it.
                    _wasUploaded = false;
                    UploadTextureToImageViewer();
                    lock (responseLock)
                    {
                        // Loops because Dispose also pulses this monitor; the token check lets
                        // that pulse end the wait.
                        while (!_wasUploaded)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            Monitor.Wait(responseLock);
                        }
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                    // Fires once per LoadAsync, after the first frame has been uploaded.
                    if (!_firstFrameIsProcessed)
                    {
                        _firstFrameIsProcessed = true;
                        FireFirstFrameIsReady();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the dominant colors effect over a copy of the adjust output, then stores a copy of
        /// its per-pixel colors and its nonzero Rgbs entries in the color pop info.
        /// </summary>
        public async Task InitializeColorPopDominantColors(CancellationToken cancellationToken)
        {
            using (var dominantColors = new Bitmap(_trimmedImageSize, ColorMode.Nv12))
            using (var adjustOutputClone = CopyAdjustOutput())
            using (var dominantColorsEffect = new DominantColorsEffectNative())
            using (var pipeline = new DelegatingEffect(new BitmapImageSource(adjustOutputClone), dominantColorsEffect))
            using (var renderer = new BitmapRenderer(pipeline, dominantColors))
            {
                await renderer.RenderAsync();
                _colorpopEffectInfo.PixelColors = new byte[dominantColorsEffect.PixelColors.Length];
                dominantColorsEffect.PixelColors.CopyTo(_colorpopEffectInfo.PixelColors, 0);
                _colorpopEffectInfo.Rgbs =
                    dominantColorsEffect.Rgbs.Where(x => x != 0).ToList();
            }
        }
        #region Color pop

        /// <summary>
        /// Keeps the existing output bitmap when the size matches; otherwise frees it and allocates
        /// a Bgra8888 one.
        /// </summary>
        void CreateOutputBitmap(Size size)
        {
            if (_outputBitmap == null || _outputBitmap.Dimensions != size)
            {
                Utils.SafeDisposeAndNull(ref _outputBitmap);
                _outputBitmap = new Bitmap(size, ColorMode.Bgra8888);
            }
        }

        /// <summary>
        /// Only signals the thread: cancels the token and pulses both monitors so a thread blocked
        /// on either wakes and exits. Fields are disposed later by the pipeline thread itself, and
        /// a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (!_wasDisposed)
            {
                _wasDisposed = true;
                _cancellationSource.Cancel();
                lock (syncLock)
                {
                    Monitor.Pulse(syncLock);
                }
                lock (responseLock)
                {
                    Monitor.Pulse(responseLock);
                }
            }
        }

        /// <summary>
        /// Called only from the pipeline thread's finally block once its loop has ended.
        /// </summary>
        void DisposeFields()
        {
            Utils.SafeDisposeAndNull(ref _cancellationSource);
            Utils.SafeDisposeAndNull(ref _imageSource);
            Utils.SafeDisposeAndNull(ref _filterRenderingOutputImage);
            Utils.SafeDisposeAndNull(ref _moduleRenderingOutputImage);
            Utils.SafeDisposeAndNull(ref _effectsPipelineRenderer);
            Utils.SafeDisposeAndNull(ref _adjustPipelineRenderer);
            Utils.SafeDisposeAndNull(ref _colorPopPipelineRenderer);
            Utils.SafeDisposeAndNull(ref _clarityEffect);
            Utils.SafeDisposeAndNull(ref _clarityRenderer);
            Utils.SafeDisposeAndNull(ref _clarityOutputImage);
            Utils.SafeDisposeAndNull(ref _blurRenderer);
            Utils.SafeDisposeAndNull(ref _dofRenderer);
            Utils.SafeDisposeAndNull(ref _dofInitialSegmenter);
            Utils.SafeDisposeAndNull(ref _colorPopPipelineRenderer);
            Utils.SafeDisposeAndNull(ref _colorPopEffect);
            DisposeSegmenter();
        }

        /// <summary>
        /// Exports independently of the preview bitmaps: a fresh source from the stored bytes goes
        /// through depth of field (non-preview) or blur, auto enhance and an effect built as a new
        /// instance, clarity when nonzero, freshly built adjust filters, and color pop when a mask
        /// exists, then a JPEG render with Stretch output.
        /// </summary>
        public async Task<IBuffer> EncodeJpegAsync()
        {
            using (var copy = new BufferImageSource(_imageSourceBytes.AsBuffer()))
            {
                Mask2GrayEffectNative mask2GrayEffect = null;

                // Untrimmed metadata size, so the export is rendered at the image's own size
                // rather than the preview size.
                Size finalImageSize = MetadataService.GetImageSize(_imageSourceBytes); 
                IImageProvider effectFilter;

                // apply image processing
                if (DofEffectIsActive)
                {
                    effectFilter = CreateDepthOfFieldEffect(copy, false);
                }
                else
                {
                    effectFilter = CreateBlurEffectFilter(copy);
                }

                IImageProvider effectsPipeline = await CreateEffectsPipeline(CreationPolicy.NewInstance, effectFilter, finalImageSize).ConfigureAwait(false);
                IImageProvider filters = effectsPipeline;

                if (_adjustValues.clarity != 0)
                {
                    var clarityFilter = new ClarityEffect2(filters);
                    clarityFilter.Level = ClarityAdjustLevel(_adjustValues.clarity);
                    filters = clarityFilter;
                }

                // New filter instances built from the current values rather than the preview's,
                // which the pipeline thread keeps changing.
                filters = CreateAdjustFilters(filters);

                //Color pop
                if (_colorpopEffectInfo.HasMask)
                {
                    mask2GrayEffect = new Mask2GrayEffectNative(_colorpopEffectInfo.PixelMask, (int) _trimmedImageSize.Width);
                    filters = new DelegatingEffect(filters, mask2GrayEffect);
                }


                var jpegRenderer = new JpegRenderer(filters);
                jpegRenderer.OutputOption = OutputOption.Stretch;
                IBuffer buffer = await jpegRenderer.RenderAsync();

                // The gray mask effect is released after the JPEG render, the only place it is
                // used.
                Utils.SafeDisposeAndNull(ref mask2GrayEffect);

                return buffer;
            }
        }

        #endregion

        /// <summary>
        /// Builds the interactive foreground segmenter from a fresh copy of the stored bytes at the
        /// trimmed size, seeded with the two colors.
        /// </summary>
        public async Task InitializeSegmenters(Color initialForegroundColor, Color initialBackgroundColor)
        {
            using (var copy = new BufferImageSource(_imageSourceBytes.AsBuffer()))
            {
                _dofInitialSegmenter = await EffectsManager.CreateInteractiveForegroundSegmenter(copy, 
                    _trimmedImageSize, initialForegroundColor, initialBackgroundColor).ConfigureAwait(false);
            }
        }

        public void DisposeSegmenter()
        {
            Utils.SafeDisposeAndNull(ref _dofInitialSegmenter);
        }

        /// <summary>
        /// The handler is copied to a local so an unsubscribe between the null check and the call
        /// cannot leave it null.
        /// </summary>
        protected void FireFirstFrameIsReady()
        {
            EventHandler handler = FirstFrameIsProcessed;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        void FireProcessingIsReady()
        {
            EventHandler handler = ProcessingIsReady;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Throws once Dispose has been called.
        /// </summary>
        void ThrowIfDisposed()
        {
            if (_wasDisposed)
            {
                throw new ObjectDisposedException("FiltersPipeline");
            }
        }

        /// <summary>
        /// One byte per pixel of the trimmed size: 1200 x 800 gives 960000 bytes.
        /// </summary>
        void CreateColorPopMask()
        {
            _colorpopEffectInfo.PixelMask = new byte[((int)_trimmedImageSize.Width) * ((int)_trimmedImageSize.Height)];
        }

        /// <summary>
        /// Builds or updates the clarity stage over the filter bitmap, renders it into its own Nv12
        /// bitmap, and rebuilds the adjust pipeline to read that bitmap. Effect and renderer are
        /// recreated when missing or when resetClaritySource is set; otherwise only the level
        /// changes. Called under adjustOutputLock.
        /// </summary>
        async Task AddClarityToAdjustPipeline(double clarityLevel, bool resetClaritySource)
        {
            if (_clarityEffect == null || resetClaritySource)
            {
                if (_clarityPreloadAsyncAction != null)
                {
                    _clarityPreloadAsyncAction.Cancel();
                }

                _clarityEffect = new ClarityEffect2(new BitmapImageSource(_filterRenderingOutputImage){})
                {
                    Level = ClarityAdjustLevel(clarityLevel)
                };
                // Started without awaiting; the handle is kept so a later rebuild can cancel it.
                _clarityPreloadAsyncAction = _clarityEffect.PreloadAsync();
            }
            else
            {
                _clarityEffect.Level = ClarityAdjustLevel(clarityLevel);
            }

            // Reallocated only when the image size has changed.
            if (_clarityOutputImage == null || _clarityOutputImage.Dimensions != _trimmedImageSize)
            {
                _clarityOutputImage = new Bitmap(_trimmedImageSize, ColorMode.Nv12);
            }

            if (_clarityRenderer == null || resetClaritySource)
            {
                _clarityRenderer = new BitmapRenderer(_clarityEffect, _clarityOutputImage);
            }
            await _clarityRenderer.RenderAsync().AsTask().ConfigureAwait(false);
            CreateAdjustPipeline(new BitmapImageSource(_clarityOutputImage));
        }

        private double ClarityAdjustLevel(double clarityLevel)
        {
            return clarityLevel * ClarityScalingFactor;
        }

        /// <summary>
        /// Rebuilds the adjust stage on a new source and disposes the previous renderer; output
        /// always goes to the adjust bitmap.
        /// </summary>
        void CreateAdjustPipeline(IImageProvider source)
        {
            _adjustPipeline = AdjustFilter(source);
            if (_adjustPipelineRenderer != null)
                _adjustPipelineRenderer.Dispose();
            _adjustPipelineRenderer = new BitmapRenderer(_adjustPipeline, _adjustOutputImage);
        }

        /// <summary>
        /// Chains the four shared filter instances in fixed order: vibrance, shadows, brightness,
        /// color tone.
        /// </summary>
        IImageProvider AdjustFilter(IImageProvider source)
        {
            var filterEffect = new FilterEffect(source)
            {
                Filters = new IFilter[] { 
                    _csVibranceFilter,
                    _shadowsFilter, 
                    _brightnessFilter, 
                    _colorToneFilter 
                }
            };
            return filterEffect;
        }

        /// <summary>
        /// Same order as AdjustFilter, but with new instances built from the current values, so the
        /// export does not share the preview's filters.
        /// </summary>
        IImageProvider CreateAdjustFilters(IImageProvider source)
        {
            var filterEffect = new FilterEffect(source);
            filterEffect.Filters = new IFilter[] {
                CreateVibranceFilter(), 
                CreateShadowsFilter(), 
                CreateBrightnessFilter(), 
                CreateColorToneFilter() 
            };

            return filterEffect;
        }

        /// <summary>
        /// When enabled, adds an auto enhance filter using gray world white balance; otherwise the
        /// source passes through.
        /// </summary>
        IImageProvider CreateAutoEnhanceFilter(IImageProvider source)
        {
            if (_autoEnhance)
            {
                var filterEffect = new FilterEffect(source);
                IFilter autoEnhanceFilter = new AutoEnhanceFilter(true, true, Color.FromArgb(255, 255, 255, 255)) { WhiteBalanceMode = WhiteBalanceMode.GrayWorld };
                filterEffect.Filters = new[] { autoEnhanceFilter };
                return filterEffect;
            }
            return source;
        }

        CurvesFilter CreateShadowsFilter()
        {
            Curve curve = EffectsManager.GenerateShadowsCurve(_adjustValues.shadows);
            return new CurvesFilter(curve);
        }

        CurvesFilter CreateBrightnessFilter()
        {
            Curve curve = EffectsManager.GenerateBrightnessCurve(_adjustValues.brightness);
            return new CurvesFilter(curve);
        }

        TemperatureAndTintFilter CreateColorToneFilter()
        {
            // Color tone drives temperature; tint is fixed at 0.
            return new TemperatureAndTintFilter(_adjustValues.colorTone, 0);
        }

        CSVibranceFilter CreateVibranceFilter()
        {
            return new CSVibranceFilter { Level = _adjustValues.vibrance };
        }

        /// <summary>
        /// Wraps the source in the gray mask effect when a mask exists and stores that effect in
        /// _colorPopEffect for later disposal; without a mask the source is returned as is.
        /// </summary>
        IImageProvider CreateColorPopEffect(IImageProvider source)
        {
            if (_colorpopEffectInfo.HasMask)
            {
                _colorPopEffect = new Mask2GrayEffectNative(_colorpopEffectInfo.PixelMask, (int)_trimmedImageSize.Width);
                return new DelegatingEffect(source, _colorPopEffect);
            }
            return source;
        }

        /// <summary>
        /// Frees the previous mask effect before building a new one, then replaces the renderer
        /// that writes _outputBitmap.
        /// </summary>
        void CreateColorPopPipeline(IImageProvider source)
        {
            Utils.SafeDisposeAndNull(ref _colorPopEffect);
            _colorPopPipeline = CreateColorPopEffect(source);
            if (_colorPopPipelineRenderer != null)
                _colorPopPipelineRenderer.Dispose();
            _colorPopPipelineRenderer = new BitmapRenderer(_colorPopPipeline, _outputBitmap);
        }

        /// <summary>
        /// Runs the dominant color button effect on a copy of the adjust output, writes its updated
        /// mask back into the shared color pop mask and shows the result; the viewer callback
        /// disposes the bitmap.
        /// </summary>
        public async Task ApplyDominantColorAsync(bool togray, byte colorbits)
        {
            ThrowIfDisposed();
            var outputImage = new Bitmap(_trimmedImageSize, ColorMode.Bgra8888);
            using (var clonedBitmap = CopyAdjustOutput())
            using (var effect = new DcBtnClickedEffectNative(_colorpopEffectInfo.PixelMask, _colorpopEffectInfo.PixelColors, togray, colorbits))
            using (var pipeline = new DelegatingEffect(new BitmapImageSource(clonedBitmap), effect))
            using (var renderer = new BitmapRenderer(pipeline, outputImage))
            {
                await renderer.RenderAsync();
                effect.PixelMask.CopyTo(ColorPopEffectInfo.PixelMask, 0);
                UploadTextureToImageViewer(outputImage);
            }
        }

        /// <summary>
        /// Shows the adjust output with the current color pop mask applied, blocking until the
        /// render finishes.
        /// </summary>
        public void ApplyColorPop()
        {
            ThrowIfDisposed();
            var outputImage = new Bitmap(_trimmedImageSize, ColorMode.Bgra8888);
            
            using (Bitmap clonedBitmap = CopyAdjustOutput())
            using (var renderer = new BitmapRenderer(CreateColorPopEffect(new BitmapImageSource(clonedBitmap)), outputImage))
            {
                renderer.RenderAsync().AsTask().Wait();
                clonedBitmap.Dispose();
                UploadTextureToImageViewer(outputImage);
            }
        }

        /// <summary>
        /// Shows the adjust output without color pop, blocking until it is rendered.
        /// </summary>
        public void HideColorPop()
        {
            ThrowIfDisposed();
            var outputImage = new Bitmap(_trimmedImageSize, ColorMode.Bgra8888);
            
            using (Bitmap clonedBitmap = CopyAdjustOutput())
            using (var renderer = new BitmapRenderer(new BitmapImageSource(clonedBitmap), outputImage))
            {
                renderer.RenderAsync().AsTask().Wait();
                UploadTextureToImageViewer(outputImage);
            }
        }

        /// <summary>
        /// Same flow as ApplyDominantColorAsync with the flooding effect; its updated mask replaces
        /// the shared one.
        /// </summary>
        public void ApplyColorFlooding(FloodingParams floodingParams)
        {
            ThrowIfDisposed();
            var outputImage = new Bitmap(_trimmedImageSize, ColorMode.Bgra8888);
            
            using (Bitmap clonedBitmap = CopyAdjustOutput())
            using (var effect = new FloodingEffectNative(_colorpopEffectInfo.PixelMask, _colorpopEffectInfo.PixelColors, floodingParams))
            using (var pipeline = new DelegatingEffect(new BitmapImageSource(clonedBitmap), effect))
            using (var renderer = new BitmapRenderer(pipeline, outputImage))
            {
                renderer.RenderAsync().AsTask().Wait();
                effect.PixelMask.CopyTo(ColorPopEffectInfo.PixelMask, 0);
                UploadTextureToImageViewer(outputImage);
            }
        }

        /// <summary>
        /// Posts the bitmap to the viewer and disposes it inside the callback, so the caller must
        /// not use it afterwards.
        /// </summary>
        void UploadTextureToImageViewer(Bitmap image)
        {
            _imageViewer.BeginInvoke(() =>
                                     {
                                         _imageViewer.SetImageNow((int) image.Dimensions.Width,
                                                                  (int) image.Dimensions.Height, image.Buffers[0].Buffer);
                                         image.Dispose();
                                         return;
                                     });
        }

        /// <summary>
        /// Posts _outputBitmap, raises ProcessingIsReady, then sets _wasUploaded and pulses
        /// responseLock to release the pipeline thread. The bitmap is not disposed, because every
        /// pass reuses it.
        /// </summary>
        void UploadTextureToImageViewer()
        {
            _imageViewer.BeginInvoke(() =>
                {
                    _imageViewer.SetImageNow((int) _outputBitmap.Dimensions.Width,
                                             (int) _outputBitmap.Dimensions.Height,
                                             _outputBitmap.Buffers[0].Buffer);
                    FireProcessingIsReady();
                    _wasUploaded = true;
                    lock (responseLock)
                    {
                        Monitor.Pulse(responseLock);
                    }
                });
        }

        /// <summary>
        /// Copy of the adjust bitmap taken under adjustOutputLock, so it never holds a half-written
        /// frame; the caller owns and disposes the copy.
        /// </summary>
        Bitmap CopyAdjustOutput()
        {
            Bitmap localAdjustOutputImage;
            lock (adjustOutputLock)
            {
                localAdjustOutputImage = new Bitmap(_adjustOutputImage.Dimensions, _adjustOutputImage.ColorMode);
                localAdjustOutputImage.CopyDataFrom(_adjustOutputImage);
            }
            return localAdjustOutputImage;
        }

        /// <summary>
        /// Replaces the settings without requesting a pass or taking syncLock.
        /// </summary>
        public void ResetDofEffect()
        {
            _dofEffect = new DepthOfFieldEffectInfo();
        }

        public void ResetBlur()
        {
            _blurEffect = new BlurEffectInfo();
        }
    }
}
