// Stand-in for the Unity engine (not the engine itself): a downloaded image as a texture. No image is decoded; the size is read from a PNG or JPEG header, and the pixels stay blank.
namespace UnityEngine
{
    public partial class WWW
    {
        /// <summary>A blank texture the size of the downloaded image (1x1 when the size can't be read).</summary>
        public Texture2D texture
        {
            get
            {
                int w, h;
                ReadImageSize(bytes, out w, out h);
                return new Texture2D(w, h);
            }
        }

        /// <summary>Resizes the texture to the downloaded image; its pixels stay blank.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            int w, h;
            ReadImageSize(bytes, out w, out h);
            tex.width = w;
            tex.height = h;
            tex.pixels = null;
        }

        static void ReadImageSize(byte[] data, out int w, out int h)
        {
            w = h = 1;
            // PNG: signature, then the IHDR chunk with big-endian width and height at 16 and 20.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return;
            }
            // JPEG: walk the segments to a start-of-frame marker, which holds height then width.
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return;
            int i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                byte marker = data[i + 1];
                int length = (data[i + 2] << 8) | data[i + 3];
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    h = (data[i + 5] << 8) | data[i + 6];
                    w = (data[i + 7] << 8) | data[i + 8];
                    return;
                }
                i += 2 + length;
            }
        }
    }
}
