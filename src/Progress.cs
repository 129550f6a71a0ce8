using Parse;
using System;

/// <summary>
/// Used to report progress of file uploads
/// </summary>
public class Progress : IProgress<ParseUploadProgressEventArgs>
{
    private Action<float> update;
    public Progress(Action<float> update)
    {
        this.update = update;
    }
    /// <summary>
    /// Parse gives progress as a double; it is narrowed to float for the callback.
    /// </summary>
    public void Report(ParseUploadProgressEventArgs value)
    {
        update((float)value.Progress);
    }
}
