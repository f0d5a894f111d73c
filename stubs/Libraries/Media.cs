// Stand-in for Plugin.Media: the camera always takes a small blank white picture.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        // An 8x8 white PNG.
        private static readonly byte[] BlankPhoto = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAIAAABLbSncAAAAD0lEQVR42mP4jwMwDC0JALoev0GJ6La7AAAAAElFTkSuQmCC");

        /// <summary>
        /// Every option is ignored and no one is asked, so the result is never null; in
        /// Plugin.Media a capture the user cancels gives null.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return Task.FromResult(new MediaFile(BlankPhoto));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear
    }

    public enum PhotoSize
    {
        Small
    }

    public class StoreCameraMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }

        public string Directory { get; set; }

        public bool SaveToAlbum { get; set; }

        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        private readonly byte[] bytes;

        public MediaFile(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public Stream GetStream()
        {
            return new MemoryStream(this.bytes, false);
        }
    }
}
