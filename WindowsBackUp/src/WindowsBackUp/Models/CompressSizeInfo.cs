/*
 * Pairs one volume identifier with its compressed size, stored as a long.
 */
namespace WindowsBackUp.Models
{
    public class CompressSizeInfo
    {
        public string Volume_id { get; set; }

        public long Compress_size { get; set; }
    }
}
