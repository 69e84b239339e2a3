using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using FileMgr;
using MediaHeaderParser;
using MediaKit;
using MKCommon;
using TvGuideServer;
using Xunit;

namespace Tests.MKCommon
{
    public class EngineTests
    {
        [Fact]
        public void Player_ParsesTheBoxesOfAServedMp4_IntoItsTracksAndSamples()
        {
            using (GuideServer server = new GuideServer("{\"c/p/1\":{\"vod\":[{\"id\":\"m1\"}]}}"))
            {
                MK_Player player = new MK_Player();
                ManualResetEvent opened = new ManualResetEvent(false);
                player.MK_Player_SetBufferFunc((o, on, fill) => { }, null);
                player.MK_Player_SetEventFunc((o, e, arg) =>
                {
                    if (e != MK_Event.MK_kEvent_Open) return;
                    for (uint i = 0; i < player.MK_Player_GetTrackCount(); i++) player.MK_Player_EnableTrack(i);
                    player.MK_Player_Play();
                    opened.Set();
                }, null);
                player.MK_Player_SetOptions("{\"MK_Player_Net_SetActiveIFs\": {\"WIFI\": {\"Name\": \"WIFI\"}}}");
                Assert.Equal(0, player.MK_Player_Open(server.Address + "stream/main/m1/start/0.fmp4"));
                Assert.True(opened.WaitOne(10000));

                Assert.Equal(2u, player.MK_Player_GetTrackCount());
                MK_TrackInfo video = player.MK_Player_GetTrackInfo(0), audio = player.MK_Player_GetTrackInfo(1);
                Assert.Equal(MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264, video.mFormat);
                Assert.Equal(1000u, video.mTimeRes);
                Assert.Equal(MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A, audio.mFormat);
                Assert.Equal(44100u, audio.mTimeRes);
                // The AAC config from the esds, and the LATM StreamMuxConfig written around it.
                Assert.Equal(new byte[] { 0x12, 0x10 }, ((MK_TrackInfo_MP4A)audio).ASC.Buf);
                Assert.Equal(new byte[] { 0x40, 0x00, 0x24, 0x20, 0x3F, 0xC0 }, ((MK_TrackInfo_MP4A)audio).SMC.Buf);

                // 2 s at 25 frames a second: 50 video samples 40 ms apart, the first a key frame.
                List<long> times = new List<long>();
                for (DateTime end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && times.Count < 50; )
                {
                    MK_Sample s = player.MK_Player_GetTrackSample(0);
                    if (s == null) { Thread.Sleep(10); continue; }
                    if (s.mType != MK_SampleType.MK_kSampleType_Frame) continue;
                    if (times.Count == 0) Assert.True(s.mSyncSample);
                    times.Add(s.MK_Sample_GetTime());
                }
                Assert.Equal(50, times.Count);
                Assert.Equal(40, times[1] - times[0]);
                Assert.Equal(49 * 40, times[49]);
                player.MK_Player_Close(true);
            }
        }

        [Fact]
        public void Player_OpensAServedMp4_WithNoNetworkInterfacesSet()
        {
            using (GuideServer server = new GuideServer("{\"c/p/1\":{\"vod\":[{\"id\":\"m1\"}]}}"))
            {
                MK_Player player = new MK_Player();
                ManualResetEvent opened = new ManualResetEvent(false);
                player.MK_Player_SetBufferFunc((o, on, fill) => { }, null);
                player.MK_Player_SetEventFunc((o, e, arg) => { if (e == MK_Event.MK_kEvent_Open) opened.Set(); }, null);
                Assert.Equal(0, player.MK_Player_Open(server.Address + "stream/main/m1/start/0.fmp4"));
                Assert.True(opened.WaitOne(10000));
                Assert.Equal(2u, player.MK_Player_GetTrackCount());
                player.MK_Player_Close(true);
            }
        }

        [Fact]
        public void ParseSps_GivesThePictureSizeProfileAndLevel_AndRefusesOtherUnits()
        {
            byte[] sps = Mp4Maker.Sps(1280, 720);
            H264.SPSInfo info = new H264.SPSInfo();
            Assert.Equal(ElvaZo.MKResult.MK_S_OK, H264.MK_ParseSPS(sps, (uint)sps.Length, info));
            Assert.Equal(1280u, info.mWidth);
            Assert.Equal(720u, info.mHeight);
            Assert.Equal(66, info.mProfileIndication);
            Assert.Equal(30, info.mLevelIndication);

            byte[] pps = { 0x68, 0xCE, 0x3C, 0x80 };
            Assert.Equal(ElvaZo.MKResult.MK_E_FAIL, H264.MK_ParseSPS(pps, (uint)pps.Length, info));
        }

        [Fact]
        public void Playlist_StepsToTheEnd_AndSeeksIntoTheItemThatHoldsTheTime()
        {
            MK_Playlist list = new MK_Playlist();
            Assert.Equal(ElvaZo.MKResult.MK_E_FAIL, list.MK_Playlist_Next());
            foreach (long dur in new long[] { 40, 50, 60 }) list.MK_Playlist_Add(new MK_Item("file:///a", 0, 0, dur, MK_AssetType.kAssetType_Vod));

            Assert.Equal(ElvaZo.MKResult.MK_S_OK, list.MK_Playlist_Next());
            Assert.Equal(ElvaZo.MKResult.MK_S_OK, list.MK_Playlist_Next());
            Assert.Equal(ElvaZo.MKResult.MK_S_COND, list.MK_Playlist_Next());
            Assert.Equal(2u, list.MK_Playlist_Idx());

            long itemTime = 0;
            Assert.Equal(ElvaZo.MKResult.MK_S_OK, list.MK_Playlist_Seek(70, ref itemTime));
            Assert.Equal(1u, list.MK_Playlist_Idx());
            Assert.Equal(30, itemTime);
            Assert.Equal(40, list.MK_Playlist_GetStart());
            list.MK_Playlist_Seek(500, ref itemTime);
            Assert.Equal(2u, list.MK_Playlist_Idx());
            Assert.Equal(60, itemTime);
        }

        [Fact]
        public void Player_ReadsAJsonPlaylist_AndRefusesOneItCannotRead()
        {
            MK_Player player = new MK_Player();
            Assert.Equal(ElvaZo.MKResult.MK_E_SNTX, player.MK_Player_OpenList("[{\"URL\":", false));
            Assert.Equal(ElvaZo.MKResult.MK_E_NOENT, player.MK_Player_OpenList("[]", false));
            Assert.Equal(ElvaZo.MKResult.MK_E_NIMPL, player.MK_Player_OpenList("[{\"URL\":\"rtsp://x/y\",\"Type\":\"vod\",\"Start\":0,\"Duration\":1000}]", false));
        }

        [Fact]
        public void Drm_AnUnreadableLicenceIsRefused_AndNotHandedToThePlayer()
        {
            MK_Player player = new MK_Player();
            string licence = Convert.ToBase64String(Encoding.ASCII.GetBytes("not a licence"));
            int res = player.MK_Player_SetOption("MK_Player_ElranexDRM_SetLicense", "{\"License\": \"" + licence + "\", \"Now\": 1767250800}");
            Assert.True(ElvaZo.MKResult.MK_FAIL(res));
            Assert.Null(player.MK_Player_GetOption("MK_Player_ElranexDRM_SetLicense"));
        }

        [Fact]
        public void Md5_MatchesTheReferenceDigests_OfAWholeArrayAndASlice()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Convert.ToHexString(MD5Core.GetHash(Encoding.ASCII.GetBytes("abc"))).ToLowerInvariant());
            byte[] text = Encoding.ASCII.GetBytes("xxThe quick brown fox jumps over the lazy dog. The quick brown fox jumps over the lazy dogyy");
            Assert.Equal(Convert.ToHexString(System.Security.Cryptography.MD5.HashData(text.AsSpan(2, text.Length - 4))),
                Convert.ToHexString(MD5Core.GetHash(text, 2, text.Length - 4)));
        }

        [Fact]
        public void HttpChain_KeepsToVariantsWithTheCurrentParametricStereo_WhenAudioMayNotSwitch()
        {
            MK_FileConfig config = new MK_FileConfig();
            DRM.MK_ElranexDrmOptions drm = new DRM.MK_ElranexDrmOptions();
            MK_DataChainHTTP chain = new MK_DataChainHTTP(ref config, ref drm, new MK_Env());
            foreach (string ps in new[] { "True", "False" })
            {
                MK_Variant v = new MK_Variant(1000, "ps" + ps, true);
                v.mEncodingFlags = (byte)(ps == "True" ? 0x04 : 0x00); // PS without SBR
                v.mParams[0] = new MK_VariantParam { mKey = "Audio/SBR", mVal = "False" };
                v.mParams[1] = new MK_VariantParam { mKey = "Audio/PS", mVal = ps };
                v.mParamCnt = 2;
                chain.mBA.mVar.MK_Variants_Add(v);
            }
            Assert.Equal(ElvaZo.MKResult.MK_S_OK, chain.MK_DataChainHTTP_ApplyContraints());
            Assert.True(chain.mBA.mVar.MK_Variants_GetVar(0).MK_Variant_IsEnabled());
            Assert.False(chain.mBA.mVar.MK_Variants_GetVar(1).MK_Variant_IsEnabled());
        }

        [Fact]
        public void Buffer_KeepsEveryByte_OfAppendsFromSeveralThreads()
        {
            global::MKCommon.Buffer buf = new global::MKCommon.Buffer();
            Thread[] threads = new Thread[4];
            for (int t = 0; t < threads.Length; t++)
            {
                byte[] one = { (byte)(t + 1) };
                threads[t] = new Thread(() => { for (int i = 0; i < 3000; i++) buf.MK_Buffer_Append(one, 0, 1); });
            }
            foreach (Thread t in threads) t.Start();
            foreach (Thread t in threads) t.Join();
            Assert.Equal(12000u, buf.mLen);
            for (int t = 1; t <= threads.Length; t++) Assert.Equal(3000, Array.FindAll(buf.Buf, b => b == t).Length);
        }

        [Fact]
        public void Sink_ReportsBufferLow_OnlyOnceLessThanHalfTheThresholdIsBuffered()
        {
            // A one second minimum and a four second threshold, in milliseconds.
            MK_Sink sink = new MK_Sink(ElvaZo.Time.MK_Time_Init(1, 1, false), ElvaZo.Time.MK_Time_Init(4, 1, false), 1000);
            int lows = 0;
            sink.MK_Sink_SetEvtFunc((o, evt, data) => { if (MK_TrackEvt.kTrackEvt_BufferLow == evt) lows++; }, null);
            for (long ms = 0; ms <= 3000; ms += 1000)
                sink.MK_Sink_AddSample(new MK_Sample(null, 0, ms, 0, true, 1000, 0));
            Assert.Equal(MK_TrackState.kTrackState_Playing, sink.MK_Sink_GetState());
            sink.MK_Sink_GetSample();
            Assert.Equal(0, lows);
            sink.MK_Sink_GetSample();
            Assert.Equal(1, lows);
        }

        [Fact]
        public void Utils_ReadsABigEndianU16_AgainAndAgain_AndLeavesTheBufferAsItWas()
        {
            byte[] data = { 0x12, 0x34 };
            Assert.Equal(0x1234, global::MideLia.Utils.MK_LdB_U16(data, 0));
            Assert.Equal(0x1234, global::MideLia.Utils.MK_LdB_U16(data, 0));
            Assert.Equal(new byte[] { 0x12, 0x34 }, data);
        }

        [Fact]
        public void EvtCtrl_RunsTheCallThatARunningCallPushes()
        {
            ElvaZo.MK_EvtCtrl ctrl = new ElvaZo.MK_EvtCtrl();
            int runs = 0;
            ManualResetEvent again = new ManualResetEvent(false);
            ElvaZo.MK_CallFunc call = null;
            call = () => { if (1 == Interlocked.Increment(ref runs)) ctrl.MK_EvtCtrl_PushCall(call, 10); else again.Set(); return 0; };
            ctrl.MK_EvtCtrl_PushCall(call, 0);
            Assert.True(again.WaitOne(5000));
        }

        [Fact]
        public void HttpConnection_SendsEveryByteOnce_WhenASendAfterOnesThatCompletedAtOnceHasToWait_AndMoreOutputIsAddedMeanwhile()
        {
            System.Net.Sockets.TcpListener server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            server.Start();
            const int total = 32 << 20;
            int produced = 0, target = 0;
            MKNet.HTTP.Connection conn = new MKNet.HTTP.Connection(null, (c, obuf) =>
            {
                // A small piece a call, so that the first sends complete at once.
                if (produced < target)
                {
                    int off, cnt;
                    byte[] seg = obuf.NextWritableSegment(out off, out cnt);
                    cnt = Math.Min(Math.Min(cnt, 4096), target - produced);
                    for (int i = 0; i < cnt; i++) seg[off + i] = (byte)((produced + i) % 251);
                    obuf.Advance(cnt);
                    produced += cnt;
                }
            }, null);
            conn.InitiateConnect("127.0.0.1", ((System.Net.IPEndPoint)server.LocalEndpoint).Port);
            using (System.Net.Sockets.Socket peer = server.AcceptSocket())
            {
                for (int i = 0; i < 500 && conn.State != MKNet.HTTP.ConnectionState.Established; i++) Thread.Sleep(10);
                // The peer reads nothing yet: the first sends complete at once, then one has to wait.
                target = total / 2;
                Assert.True(conn.InitiateSend());
                // As a client queueing its next request does: more output, while that send is pending.
                target = total;
                Assert.True(conn.InitiateSend());
                byte[] got = new byte[64 << 10];
                int received = 0, n;
                peer.ReceiveTimeout = 10000;
                while (received < total && (n = peer.Receive(got)) > 0)
                {
                    for (int i = 0; i < n; i++) Assert.Equal((byte)((received + i) % 251), got[i]);
                    received += n;
                }
                Assert.Equal(total, received);
            }
            conn.Terminate(ElvaZo.MKResult.MK_E_CNCL);
            server.Stop();
        }
    }
}
