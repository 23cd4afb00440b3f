namespace SymeNix.Features.AgeVerification.Services
{
    /// <summary>
    /// Holds the three captures of one age check until they are uploaded together.
    /// </summary>
    public class AgeVerificationAttempt
    {
        public byte[] DocumentImage { get; set; }
        public byte[] ProfileImage { get; set; }

        //This is a path to a file
        public string VideoPath { get; set; }

        /// <summary>
        /// An empty path counts as no video, the same as null.
        /// </summary>
        public bool HasVideo => !string.IsNullOrEmpty(VideoPath);
    }
}
