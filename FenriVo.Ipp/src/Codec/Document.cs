using System.IO;

namespace FenriVo.Ipp.Codec;

/**
 * Document which will be used for a print-job.
 */
public sealed class Document
{
    /**
     * Constructor of the document container.
     * @param file Information about the file handled by the system
     */
    public Document(FileInfo file) => File = file;

    /**
     * Information about the file that will be used for printing.
     */
    public FileInfo File { get; }

    /**
     * If the document has data (length bigger than 0).
     */
    public bool HasData => File.Length > 0;
    /// <summary>
    /// The trailing space keeps text that follows separated when this is appended to a longer
    /// description.
    /// </summary>
    public override string ToString() => $"[File: {File.FullName}] ";
}
