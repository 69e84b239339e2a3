// Stand-in for the phone's native screen-sharing service (Nokia.Beamer.Native.RT.BeamerRuntimeComponent): keeps the
// session's URLs, the toast texts and the encoding settings that the app gives it, and starts Idle. There is no screen
// to capture here: a frame is an image it makes (colour bands that change with each frame), encoded as JPEG at the
// encoding settings' size and quality and POSTed to RequestUrl. Remote (live) sharing uploads a frame at once and then
// every second; local sharing (the recent image) uploads one when it starts and at BeamCurrentScreen. Stopping
// deletes the session at DeleteSessionUrl. Uploads, the delete and the toasts asked for are printed by the host.
// Set to a mode that shares nothing (neither remote nor local), it reports STOP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using PhoneHostRuntime;
using StbImageWriteSharp;
using Windows.Foundation;

namespace Nokia.Beamer.Native.RT
{
    public sealed class BeamerRuntimeComponent : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly object sync = new object();
        private readonly Dictionary<BeamerServiceToastText, string> toastTexts = new Dictionary<BeamerServiceToastText, string>();
        private BeamerServiceMode mode = BeamerServiceMode.Idle;
        private Timer liveTimer;
        private Size size = new Size(480, 800);
        private float quality = 0.6f;
        private int frames;

        public BeamerRuntimeComponent()
        {
            GUID = RequestUrl = DeleteSessionUrl = ShareUrl = BaseUrl = Session = Token = UserAgent = "";
            UploadTimeout = 10000;
        }

        public string GUID { get; set; }
        public string RequestUrl { get; set; }
        public string DeleteSessionUrl { get; set; }
        public string ShareUrl { get; set; }
        public string BaseUrl { get; set; }
        public string Session { get; set; }
        public string Token { get; set; }
        public string UserAgent { get; set; }
        public uint ToastTimeout { get; set; }
        /// <summary>How long an upload may take, in milliseconds.</summary>
        public uint UploadTimeout { get; set; }
        public uint AccelerometerSampleInterval { get; set; }

        public string Status { get { return GetMode().ToString(); } }

        public string Version { get { return "1,0,0,0"; } }

        public BeamerServiceMode GetMode()
        {
            lock (sync) return mode;
        }

        public void SetMode(BeamerServiceMode value, bool toast)
        {
            BeamerServiceMode previous;
            lock (sync)
            {
                previous = mode;
                mode = IsSharing(value) ? value : BeamerServiceMode.BEAMER_SERVICE_MODE_STOP;
                if (liveTimer != null) liveTimer.Dispose();
                liveTimer = null;
                if (value == BeamerServiceMode.BEAMER_SERVICE_MODE_REMOTE || value == BeamerServiceMode.Live)
                    liveTimer = new Timer(delegate { BeamCurrentScreen(); }, null, 0, 1000);
            }
            if (value == BeamerServiceMode.BEAMER_SERVICE_MODE_LOCAL || value == BeamerServiceMode.RecentImage)
                BeamCurrentScreen();
            if (value == BeamerServiceMode.BEAMER_SERVICE_MODE_STOP && DeleteSessionUrl.Length > 0)
                HostRecords.Add("beamer", "session deleted: " + Send(new HttpRequestMessage(HttpMethod.Delete, DeleteSessionUrl)));
            if (toast)
            {
                BeamerServiceToastText text = value == BeamerServiceMode.BEAMER_SERVICE_MODE_STOP ? BeamerServiceToastText.SESSIONSTOPPED
                    : IsSharing(previous) ? BeamerServiceToastText.SESSIONCHANGED : BeamerServiceToastText.SESSIONSTARTED;
                HostRecords.Add("toast", ToastText(BeamerServiceToastText.APPNAME) + ": " + ToastText(text));
            }
        }

        public void SetToastText(BeamerServiceToastText text, string value)
        {
            lock (sync) toastTexts[text] = value;
        }

        public void SetAccelerometerAxisTriggerThreshold(BeamerServiceAccelerometerAxis axis, float threshold)
        {
        }

        public void SetImageEncodingSettings(Size size, bool keepAspectRatio, float quality, ImageRotation rotation)
        {
            lock (sync)
            {
                this.size = size;
                this.quality = quality;
            }
        }

        /// <summary>Uploads a frame of the screen now.</summary>
        public void BeamCurrentScreen()
        {
            int number, width, height, jpegQuality;
            lock (sync)
            {
                number = ++frames;
                width = (int)size.Width;
                height = (int)size.Height;
                jpegQuality = (int)Math.Round(quality * 100);
            }
            byte[] rgb = new byte[width * height * 3];
            for (int y = 0, i = 0; y < height; y++)
                for (int x = 0; x < width; x++, i += 3)
                {
                    rgb[i] = (byte)(x * 255 / width);
                    rgb[i + 1] = (byte)((y / 40 + number) % 2 * 200);
                    rgb[i + 2] = (byte)(number * 40);
                }
            MemoryStream jpeg = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, jpeg, jpegQuality);
            HttpRequestMessage upload = new HttpRequestMessage(HttpMethod.Post, RequestUrl) { Content = new ByteArrayContent(jpeg.ToArray()) };
            upload.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
            HostRecords.Add("beamer", "frame " + number + " (" + width + "x" + height + " JPEG, " + jpeg.Length + " bytes) uploaded: " + Send(upload));
        }

        public void Dispose()
        {
            lock (sync)
            {
                if (liveTimer != null) liveTimer.Dispose();
                liveTimer = null;
            }
        }

        private string Send(HttpRequestMessage request)
        {
            try
            {
                if (UserAgent.Length > 0) request.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
                using (CancellationTokenSource timeout = new CancellationTokenSource((int)UploadTimeout))
                using (HttpResponseMessage response = client.SendAsync(request, timeout.Token).GetAwaiter().GetResult())
                    return (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                return "failed (" + e.Message + ")";
            }
        }

        private string ToastText(BeamerServiceToastText text)
        {
            lock (sync) return toastTexts.TryGetValue(text, out string value) ? value : "";
        }

        private static bool IsSharing(BeamerServiceMode mode)
        {
            return mode == BeamerServiceMode.BEAMER_SERVICE_MODE_REMOTE || mode == BeamerServiceMode.Live
                || mode == BeamerServiceMode.BEAMER_SERVICE_MODE_LOCAL || mode == BeamerServiceMode.RecentImage;
        }
    }
}
