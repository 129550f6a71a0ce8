// Stand-in for the Parse SDK's ParseUploadProgressEventArgs: how far a file upload has got (0 to 1).
namespace Parse
{
	public class ParseUploadProgressEventArgs
	{
		public double Progress { get; set; }
	}
}
