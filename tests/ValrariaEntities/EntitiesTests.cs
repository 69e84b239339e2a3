using System;
using Newtonsoft.Json;
using Valraria.Entities;
using Xunit;

namespace Tests.ValrariaEntities
{
    public class EntitiesTests
    {
        [Fact]
        public void VideoResponse_IsReadThroughItsJsonNames()
        {
            string json = "{\"stat\":\"ok\",\"generated_in\":\"0.01s\",\"videos\":{\"on_this_page\":1,\"page\":2,\"perpage\":10,\"total\":11,"
                + "\"video\":[{\"id\":9000000001,\"title\":\"Sea\",\"user_name\":\"ann\",\"thumbnail_large\":\"http://img/l.jpg\","
                + "\"stats_number_of_likes\":7,\"number_of_comments\":3,\"stats_number_of_comments\":99}]}}";

            VideoResponse response = JsonConvert.DeserializeObject<VideoResponse>(json);

            Assert.Equal("ok", response.Status);
            Assert.Equal("0.01s", response.GeneratedIn);
            Assert.Null(response.Error);
            Assert.Equal(2, response.Video.Page);
            Assert.Equal(11, response.Video.Total);
            Video video = Assert.Single(response.Video.Videos);
            Assert.Equal(9000000001L, video.Id);
            Assert.Equal("ann", video.Username);
            Assert.Equal(7, video.Likes);
            Assert.Equal(3, video.Comments);
            Assert.Equal("http://img/l.jpg", video.GetVideoThumbnail);
        }

        [Fact]
        public void FailedReply_FillsError()
        {
            string json = "{\"stat\":\"fail\",\"err\":{\"code\":301,\"expl\":\"no such channel\",\"msg\":\"Not found\"}}";

            ChannelResponse response = JsonConvert.DeserializeObject<ChannelResponse>(json);

            Assert.Null(response.Channel);
            Assert.Equal(301, response.Error.Code);
            Assert.Equal("no such channel", response.Error.Explication);
            Assert.Equal("Not found", response.Error.Message);
        }

        [Fact]
        public void VideoThumbnail_WithoutLargeAddress_TakesSecondEntry_AndThrowsWithFewer()
        {
            string json = "{\"thumbnails\":{\"thumbnail\":[{\"width\":100,\"height\":75,\"_content\":\"http://img/s.jpg\"},"
                + "{\"width\":200,\"height\":150,\"_content\":\"http://img/m.jpg\"}]}}";
            Video video = JsonConvert.DeserializeObject<Video>(json);
            Video single = JsonConvert.DeserializeObject<Video>("{\"thumbnails\":{\"thumbnail\":[{\"_content\":\"http://img/s.jpg\"}]}}");

            Assert.Equal("http://img/m.jpg", video.GetVideoThumbnail);
            Assert.Equal(0, video.Likes);
            Assert.Throws<IndexOutOfRangeException>(() => single.GetVideoThumbnail);
        }

        [Theory]
        [InlineData(VideoSortEnum.MostLiked, "most_liked")]
        [InlineData(VideoSortEnum.Default, "default")]
        public void SortOrder_MapsToQueryValue(VideoSortEnum sort, string expected)
        {
            Assert.Equal(expected, sort.ToQueryValue());
        }
    }
}
