/*
 * Runs the built riff44 program end to end against WAV images made in memory. Wav assembles a
 * header and data chunk, with switches for an extended fmt chunk, an extra LIST chunk, a skewed
 * byte rate or a data size larger than the bytes written. Run writes that image as t.wav in a
 * fresh temporary folder, starts the program there and feeds it the file name and the prompt
 * answers. The tests then match the combined printed text. The answers are start sample, end
 * sample and two Y/N choices; a second Y also writes Sam_t.txt.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

// Each case starts the built program as its own process, because Main keeps the display mode in
// static fields. The WAV file t.wav and the answers to the prompts are made here.
public class riff44Tests{

    // Two 16-bit stereo frames: (100, -200) and (-32768, 32767).
    static readonly byte[] Frames16 = { 0x64, 0x00, 0x38, 0xFF, 0x00, 0x80, 0xFF, 0x7F };

    /// <summary>
    /// The RIFF size field is always written as 0. For 2 channels at 16 bits, align is 4 and the
    /// byte rate is 8000*4 = 32000, so avgSkew 1 gives 32001. With the defaults the header is 44
    /// bytes. A null data argument leaves the data chunk out, and declared sets its size field
    /// apart from the bytes that follow.
    /// </summary>
    static byte[] Wav(short channels, short bits, byte[] data, int fmtSize=16, bool list=false, int avgSkew=0, int declared=-1){
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        short align = (short)(channels*bits/8);
        w.Write("RIFF"u8); w.Write(0); w.Write("WAVEfmt "u8); w.Write(fmtSize);
        w.Write((short)1); w.Write(channels); w.Write(8000); w.Write(8000*align+avgSkew); w.Write(align); w.Write(bits);
        // Pads the fmt chunk with zero bytes past the 16 standard ones, which the program reports
        // skipping.
        w.Write(new byte[fmtSize-16]);
        // Adds a 12-byte LIST chunk whose 4-byte body is only "INFO", placed between fmt and data.
        if (list){ w.Write("LIST"u8); w.Write(4); w.Write("INFO"u8); }
        if (data!=null){ w.Write("data"u8); w.Write(declared<0 ? data.Length : declared); w.Write(data); }
        return ms.ToArray();
    }

    // Runs "dotnet riff44.dll [arg]" in a new temporary folder, with the file name t.wav and then
    // the answers on standard input. With held, this process keeps t.wav open meanwhile, as
    // another program might. Returns what it printed and the folder.
    static (string Output, string Dir) Run(byte[] wav, string answers, string arg=null, bool held=false){
        string dir = Directory.CreateTempSubdirectory("riff44").FullName;
        if (wav!=null) File.WriteAllBytes(Path.Combine(dir, "t.wav"), wav);
        using FileStream holder = held ? File.Open(Path.Combine(dir, "t.wav"), FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite) : null;
        ProcessStartInfo psi = new ProcessStartInfo("dotnet"){
            WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
        };
        // Expects riff44.dll to be built beside the test assembly.
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "riff44.dll"));
        if (arg!=null) psi.ArgumentList.Add(arg);
        using Process p = Process.Start(psi);
        p.StandardInput.Write("t.wav\n"+answers);
        // Closing standard input means the program reaches end of input instead of waiting for
        // more answers.
        p.StandardInput.Close();
        string stderr = p.StandardError.ReadToEndAsync().Result;
        // Standard error is appended after standard output, so a message on either stream
        // satisfies Assert.Contains.
        string output = p.StandardOutput.ReadToEnd()+stderr;
        p.WaitForExit();
        return (output, dir);
    }

    [Fact]
    public void HeaderFactsAndHashOfDataChunk(){
        byte[] data = Frames16.Concat(new byte[]{ 1, 2, 3, 4 }).ToArray();
        string output = Run(Wav(2, 16, data, fmtSize: 18, list: true), "1\n2\nN\nN\n").Output;
        Assert.Contains("Skipping 2 bytes in fmt chunk", output);
        Assert.Contains("Skipping subchunk of size 4 bytes", output);
        // Twelve data bytes divided by a 4-byte frame give 3 samples.
        Assert.Contains("Samples: 3 ", output);
        // 58 = 12 (RIFF, size, WAVE) + 26 (fmt header with 18-byte body) + 12 (LIST) + 8 (data
        // header).
        Assert.Contains("Byte position at start of samples: 58 bytes  (0x3A)", output);
        string hash = string.Concat(SHA1.HashData(data).Select(b => b.ToString("X2")+" "));
        Assert.Contains("SHA-1 hash of the sample data chunk is:\n"+hash+"\n", output);
        // The standard 44-byte layout is used again, this time while this process holds t.wav open
        // for read and write with shared access.
        output = Run(Wav(2, 16, data), "1\n2\nN\nN\n", held: true).Output;
        Assert.Contains("This appears to be a valid RIFF WAV header", output);
    }

    [Fact]
    public void Lists16BitSamplesAndPeaksInDecimal(){
        string output = Run(Wav(2, 16, Frames16), "1\n2\nY\nN\n").Output;
        // The first frame starts at byte 44 (0x2C). The second starts at 0x30 because each frame
        // is 4 bytes.
        Assert.Matches(@"\n +2C +1 +100 +-200 ", output);
        Assert.Matches(@"\n +30 +2 +-32768 +32767 ", output);
        Assert.Matches(@"Left Channel Max:\nPosition: 2C +Sample: 1 +Value: 100 +\(0x0064\)", output);
        Assert.Matches(@"Left Channel Min:\nPosition: 30 +Sample: 2 +Value: -32768 +\(0x8000\)", output);
        Assert.Matches(@"Right Channel Max:\nPosition: 30 +Sample: 2 +Value: 32767 +\(0x7FFF\)", output);
        Assert.Matches(@"Right Channel Min:\nPosition: 2C +Sample: 1 +Value: -200 +\(0xFF38\)", output);
    }

    [Fact]
    public void Lists24BitSamplesSignExtended(){
        // (-8388608, -5) and (8388607, 1)
        byte[] data = { 0x00, 0x00, 0x80, 0xFB, 0xFF, 0xFF, 0xFF, 0xFF, 0x7F, 0x01, 0x00, 0x00 };
        string output = Run(Wav(2, 24, data), "1\n2\nY\nN\n").Output;
        Assert.Matches(@"\n +2C +1 +-8388608 +-5 ", output);
        // A 24-bit stereo frame takes 6 bytes, so the second frame sits at 44 + 6 = 50 (0x32).
        Assert.Matches(@"\n +32 +2 +8388607 +1 ", output);
        Assert.Matches(@"Left Channel Max:\nPosition: 32 +Sample: 2 +Value: 8388607 +\(0x7FFFFF\)", output);
        Assert.Matches(@"Left Channel Min:\nPosition: 2C +Sample: 1 +Value: -8388608 +\(0x800000\)", output);
        Assert.Matches(@"Right Channel Max:\nPosition: 32 +Sample: 2 +Value: 1 +\(0x000001\)", output);
        Assert.Matches(@"Right Channel Min:\nPosition: 2C +Sample: 1 +Value: -5 +\(0xFFFFFB\)", output);
    }

    [Theory]
    [InlineData("H", 16, "1234 +0001")]
    [InlineData("LH", 16, "3412 +0100")]
    [InlineData("X", 24, "123456 +000001")]
    [InlineData("xl", 24, "563412 +010000")]
    public void HexModesOrderTheBytes(string arg, short bits, string row){
        // Only the first frame carries values. H and X print each value's bytes most significant
        // first, while LH and xl print them in file order, so 34 12 becomes 3412.
        byte[] first = bits==16 ? new byte[]{ 0x34, 0x12, 0x01, 0x00 } : new byte[]{ 0x56, 0x34, 0x12, 0x01, 0x00, 0x00 };
        string output = Run(Wav(2, bits, first.Concat(new byte[first.Length]).ToArray()), "1\n2\nY\nN\n", arg).Output;
        Assert.Matches(@"\n +2C +1 +"+row+" ", output);
    }

    [Theory]
    [InlineData(16)]
    [InlineData(24)]
    public void WritesTheSameListingToFile(short bits){
        byte[] data = bits==16 ? Frames16 : new byte[]{ 1, 2, 3, 4, 5, 6, 0xFA, 0xFB, 0xFC, 0xFD, 0xFE, 0xFF };
        (string output, string dir) = Run(Wav(2, bits, data), "1\n2\nY\nY\n");
        string text = File.ReadAllText(Path.Combine(dir, "Sam_t.txt"));
        Assert.Contains("File:  t.wav", text);
        Assert.Contains("Samples: 2 ", text);
        Assert.Contains("Byte position at start of samples: 44 bytes", text);
        Assert.Contains("Chosen first sample to display:  1 ", text);
        Assert.Contains("Chosen end  sample to display:  2 ", text);
        // Starts the comparison at the listing heading, because the header lines before it differ
        // between file and console.
        string listing = text.Substring(text.IndexOf(bits+" bit max possible value"));
        Assert.Contains("Right Channel Min:", listing);
        Assert.Contains(listing, output);
    }

    [Fact]
    public void CutShortDataOffersOnlyTheFramesRead(){
        // The data chunk says 20 bytes (5 frames), but the file ends after 2 frames.
        byte[] wav = Wav(2, 16, Frames16, declared: 20);
        string output = Run(wav, "1\n2\nY\nN\n").Output;
        Assert.Contains("(1 to 2)", output);
        Assert.Matches(@"\n +30 +2 +-32768 +32767 ", output);
        output = Run(wav, "1\n5\nY\nN\n").Output;
        Assert.Contains("Sample specifier is out of range", output);
        Assert.DoesNotContain("Exception", output);
    }

    public static TheoryData<byte[], string, string> Refusals => new TheoryData<byte[], string, string>{
        { null, "", "File not found" },
        { Wav(2, 16, null), "", "Not a valid WAV file format supported by this converter" },
        { Wav(2, 16, Frames16, avgSkew: 1), "", "nAvgBytesPerSec not equal to nSamplesPerSec*nBlockAlign" },
        { Wav(1, 16, Frames16), "", "only supports stereo wav files" },
        { Wav(2, 8, Frames16), "", "only supports 16 or 24 bit sample size" },
        { Wav(2, 16, Frames16), "one\n2\n", "not in a correct format" },
        { Wav(2, 16, Frames16), "2\n2\n", "End sample must be greater than start sample" },
        { Wav(2, 16, Frames16), "1\n3\n", "Sample specifier is out of range" },
    };

    [Theory]
    [MemberData(nameof(Refusals))]
    public void RefusesBadInput(byte[] wav, string answers, string message){
        string output = Run(wav, answers).Output;
        Assert.Contains(message, output);
        // That line is printed only after the range has been accepted, so its absence shows the
        // run stopped at the refusal.
        Assert.DoesNotContain("Time of chosen start sample", output);
    }
}
