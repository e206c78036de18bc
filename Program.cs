/*
 * The start: marks the process DPI-aware, loads the sentence library and readies OCR from the
 * files beside the executable, then runs the mini player bar.
 */
using System;
using System.IO;
using System.Windows.Forms;

public static class Program
{
    [STAThread]
    public static void Main()
    {
        Native.Dpi.SetProcessDPIAware();
        string here = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        SentenceLibrary.Load(Path.Combine(here, "library.tsv"));
        ThaiOcr.Init(Path.Combine(here, "Tesseract"));
        Application.Run(new MiniBar());
    }
}
