/*
 * Reads a RIFF WAV file named at a console prompt, checks its header, and lists the stereo sample
 * values of a chosen frame range. Main parses the RIFF and fmt headers with a BinaryReader, skips
 * other chunks until the data chunk, and loads the whole data chunk into a byte array. That array
 * is hashed with SHA-1 and then wrapped in a MemoryStream. A frame loop walks the stream twice,
 * once for console display and once for a text file, and each pass tracks the minimum and maximum
 * of each channel. The static usehex and littleendian flags are set from the command-line argument
 * before any reading, and they choose decimal or hex output in both passes.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;

/// <summary>
/// Holds only static members; Main runs the whole flow, and the four helpers at the end each work
/// only on the byte arrays passed to them.
/// </summary>
class riff44{

    /// <summary>
    /// Format tags accepted by the fmt chunk check; any other tag ends Main without a message.
    /// </summary>
    const int WAVE_FORMAT_PCM        = 0x0001;
    const int WAVE_FORMAT_EXTENSIBLE = 0xFFFE;

    /// <summary>
    /// Set only in Main from the argument. In hex mode with littleendian, both passes print sample
    /// bytes in file order; in hex mode alone, they print the most significant byte first.
    /// </summary>
    private static bool usehex = false;
    private static bool littleendian = false;

    /// <summary>
    /// Only a single argument is examined, upper-cased, so "h", "x", "hl", "lx" and similar all
    /// work; any other argument, or an argument count other than one, leaves decimal output.
    /// </summary>
    public static void Main(string[] args){

        string opts="";
        string title="Displaying samples in decimal";
        Console.WriteLine("");
        if (args.Length==1){
            opts=args[0].ToUpper();
            if (opts.Equals("H") || opts.Equals("X")){
                usehex=true;
                title="Displaying samples in hex";
            }
            else if (opts.Equals("HL") || opts.Equals("LH") || opts.Equals("XL") || opts.Equals("LX")){
                usehex=true;
                littleendian=true;
                title="Displaying samples in hex in little endian order (same order as in wave data)";
            }
        }

        //statements to convert wav sound data to text file showing sample values
        Console.WriteLine("");
        Console.Write("Enter WAVE filename to view:  ");
        // The name is used as typed, relative to the current directory; only its existence as a
        // file is checked here, and a file that cannot be opened fails later inside the try block,
        // which reports it.
        String filename = Console.ReadLine();        
        FileInfo fileinfo = new FileInfo(filename);        
        if ( fileinfo.Exists == false){
            Console.WriteLine("File not found");
            return;
        }

        // The text file goes to the current directory, for example an input of "audio/song.wav"
        // gives "Sam_song.txt".
        string outfile="Sam_"+Path.GetFileNameWithoutExtension(filename)+".txt";
        Console.WriteLine("Output file: {0}",outfile);

        Console.WriteLine("");

        ASCIIEncoding ascii = new ASCIIEncoding();

        // values read from RIFF WAV file
        byte[] bb = new byte[80];

        // values read from RIFF WAV file
        byte[] cRIFF = ascii.GetBytes("RIFF");     // RIFF header chunk should always contain "RIFF"
        int mfilesize    = 0;

        byte[] cWAVEfmt = ascii.GetBytes("WAVEfmt ");   // should contain "WAVEfmt "
        int mheadersize  = 0;

        // These fmt fields keep the header's order; nBlockAlign is the byte size of one frame of
        // all channels and drives every position calculation below.
        ushort nformatTag  = 1;
        short nchannels   = 0;
        int nSamplesPerSec = 0;
        int nAvgBytesPerSec = 0;
        short nBlockAlign = 0;
        short nBitsPerSample = 0;

        byte[] cdata        = ascii.GetBytes("data");       // should contain "data"
        int subchunksize   = 0;
        int wavdatalength  = 0;

        // other variables
        double duration       = 0;
        int    numberOfSamples = 0;

        // Frame numbers are 1-based as the user types them; frame n starts at byte
        // (n-1)*nBlockAlign of the data chunk.
        int nStart=0, nEnd=0;
        int  nc=0;

        // handle 24 bit samples as 3 bytes, but 16 bit samples as int16
        byte[] leftChannelSample3=new byte [3];
        byte[] rightChannelSample3=new byte [3];

        // initialize maxima and minima
        // 24 bit case:
        int minLeftSample = Int32.MaxValue;
        int minRightSample = Int32.MaxValue;
        int maxLeftSample = Int32.MinValue;
        int maxRightSample = Int32.MinValue;

        // 16 bit case
        short minLeftI16Sample = 32767;
        short minRightI16Sample = 32767;
        short maxLeftI16Sample = -32768;
        short maxRightI16Sample = -32768;

        // Absolute file offset of the first sample byte; it is added to in-memory positions so
        // that printed positions match offsets in the file.
        long wavdataposition;
        byte[] wavdata;

        try{

            // read wav file information into byte arrays and numeric variables
            using (BinaryReader binr = new BinaryReader(fileinfo.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))){

                // read preview block
                bb = binr.ReadBytes(bb.Length);
                // ReadBytes returns fewer than 80 bytes for a shorter file, and showBytes then
                // prints the actual count.
                showBytes("WAV header preview",bb);
                // This fixed line shows the byte pattern of the data tag so it can be spotted in
                // the preview rows above.
                Console.WriteLine("\"data\"  [64 61 74 61] ");

                // revert to start position after preview
                binr.BaseStream.Position=0;

                // Each failed check returns silently, and leaving the using block still disposes
                // the reader. CompareBytearrays also fails when ReadBytes reaches end of file and
                // returns fewer bytes.
                if (! CompareBytearrays(cRIFF, binr.ReadBytes(4))) return;
                mfilesize = binr.ReadInt32();

                // The form type and the fmt chunk tag are matched as one 8-byte block, so the fmt
                // chunk must come directly after the RIFF header.
                if (! CompareBytearrays(cWAVEfmt, binr.ReadBytes(8))) return;
                mheadersize = binr.ReadInt32();
                // mheadersize is the fmt chunk length; fewer than 16 bytes cannot hold the six
                // fields read next.
                if (mheadersize<16) return;

                nformatTag     = binr.ReadUInt16();                   // should be 0x0001
                // nformatTag is a ushort, so 0xFFFE compares as 65534 and matches the extensible
                // constant.
                if (nformatTag!=WAVE_FORMAT_PCM && nformatTag!=WAVE_FORMAT_EXTENSIBLE) return;  // return if invalid RIFF WAV data
                nchannels     = binr.ReadInt16();
                nSamplesPerSec = binr.ReadInt32();
                nAvgBytesPerSec= binr.ReadInt32();
                nBlockAlign    = binr.ReadInt16();                   // block alignment
                nBitsPerSample = binr.ReadInt16();                   // bits per sample

                // read more header details if necessary
                if (mheadersize!=16){
                    // A longer fmt chunk, such as a 40-byte one, leaves extra bytes (24 in that
                    // case) that are skipped so the stream lands on the next chunk tag.
                    int n1=mheadersize-16;
                    binr.BaseStream.Seek(n1,SeekOrigin.Current);
                    Console.WriteLine("\nSkipping {0} bytes in fmt chunk .. ",n1);
                }
                

                // Chunks are skipped until a "data" tag turns up. Each skipped chunk is a 4-byte
                // tag, then a 4-byte size, then that many bytes and a pad byte if the size is
                // odd. The ReadBytes(4) in the condition uses up the tag, so a match leaves the
                // stream on the data size field. If the file ends first, the ReadInt32 below
                // throws and the catch reports an invalid file.
                while (binr.PeekChar()!=-1 && ! CompareBytearrays(cdata, binr.ReadBytes(4))){
                    subchunksize=binr.ReadInt32();
                    // For a 7-byte chunk, 7+(7&1) = 8 bytes are consumed, which keeps the next tag
                    // on an even boundary.
                    binr.ReadBytes(subchunksize+(subchunksize&1));
                    Console.WriteLine("\nSkipping subchunk of size {0} bytes",subchunksize);
                }

                // The stream now sits just past the data size, so the recorded position is where
                // the sample bytes begin, for example 44 for a 16-byte fmt chunk followed directly
                // by the data chunk.
                wavdatalength=binr.ReadInt32();
                wavdataposition = binr.BaseStream.Position;

                wavdata=new byte[wavdatalength] ;      // allocate data block to contain wav sample data.
                // ReadBytes returns a new array that replaces the one allocated above. If the file
                // ends early, the array holds fewer bytes than wavdatalength, and numberOfSamples
                // below is based on its real length.
                wavdata = binr.ReadBytes(wavdatalength);

            }

        }catch (Exception e){   // problem reading file
            Console.WriteLine(e.Message);
            Console.WriteLine("Not a valid WAV file format supported by this converter");
            return;
        }


        // check block alignment
        if (nAvgBytesPerSec!=nSamplesPerSec*nBlockAlign){
            Console.WriteLine("Inconsistent WAV header information\n nAvgBytesPerSec not equal to nSamplesPerSec*nBlockAlign");
            return;
        }

        // compute duration, number of samples
        duration = 1.0*wavdatalength/nAvgBytesPerSec;
        numberOfSamples = wavdata.Length/nBlockAlign;

        Console.WriteLine("");
        Console.WriteLine("This appears to be a valid RIFF WAV header");
        Console.WriteLine("");
        Console.WriteLine("Sampling Frequency: {0}     Bits Per Sample:  {1} ",nSamplesPerSec, nBitsPerSample);
        Console.WriteLine("Channels: {0}    nBlockAlign: {1}   wavdata size: {2} bytes",nchannels, nBlockAlign, wavdatalength);
        Console.WriteLine("Duration: {0:F3} sec    Samples: {1}    Time between samples: {2:F4} ms",duration, numberOfSamples, 1000.0/nSamplesPerSec);
        Console.WriteLine("Byte position at start of samples: {0} bytes  (0x{1:X2})",wavdataposition, wavdataposition);

        // Only stereo is handled because each display loop reads exactly one left value and one
        // right value per frame.
        if (nchannels!=2){
                Console.WriteLine("Showsamples only supports stereo wav files"); 
                return;
        }

        // The 24-bit path reads two 3-byte values per frame and the 16-bit path reads two Int16
        // values; other widths stop here, after the header summary has already been printed.
        if (nBitsPerSample!=16 && nBitsPerSample!=24){
                Console.WriteLine("Showsamples only supports 16 or 24 bit sample size"); 
                return;
        }

        // show hash of data chunk
        Console.WriteLine("");
        Console.WriteLine("");
        // The hash covers the whole data chunk as read, not only the range chosen below.
        byte[] samplehash = sha1hash(wavdata);
        Console.WriteLine("SHA-1 hash of the sample data chunk is:");
        displayBytes(samplehash);
        Console.WriteLine("");



        Console.Write("Enter start sample to display (1 to {0}):  ",numberOfSamples);
        string snstart = Console.ReadLine();
        Console.Write("Enter final sample to display (1 to {0}):  ",numberOfSamples);
        string snend = Console.ReadLine();
        // A non-numeric entry, or one outside the int range, prints the exception message and ends
        // Main.
        try{
            nStart = Int32.Parse(snstart);
            nEnd = Int32.Parse(snend);
        }catch (Exception e){
             Console.WriteLine(e.Message);
             return;
        }

        // Equal start and end values are refused, so any listing covers at least two frames.
        if (nEnd<=nStart){
            Console.WriteLine("End sample must be greater than start sample");
            return;           
        }

        // Together with the check above, this keeps 1 <= nStart < nEnd <= numberOfSamples.
        if ( nEnd > numberOfSamples || nStart<1){
            Console.WriteLine("Sample specifier is out of range");
            return;
        }


        // copy wav data block to memory stream and read using BinaryReader
        MemoryStream msdata = new MemoryStream(wavdata);
        BinaryReader br = new BinaryReader(msdata);

        // Frame n is at (n-1)/rate seconds, for example frame 44101 at 44100 Hz is at 1000.000 ms.
        Console.WriteLine("Time of chosen start sample: {0:F3} ms",(1000.0*(nStart-1.0)/nSamplesPerSec));
        Console.WriteLine("Time of chosen final sample: {0:F3} ms",(1000.0*(nEnd-1.0)/nSamplesPerSec));

        Console.WriteLine("");
        Console.Write("Display data on console?  ");
        // Only Y, in either case, shows the console pass; any other answer skips to the file
        // prompt.
        string showresults=Console.ReadLine().ToUpper();
        if (showresults.Equals("Y")){

            Console.WriteLine("");
            if (nBitsPerSample==24){

                // 2^23-1 = 8388607 (0x7FFFFF) and -2^23 = -8388608, whose 24-bit pattern is
                // 0x800000.
                Console.WriteLine("24 bit max possible value is:  {0}  (0x{1:X6})",(int)(Math.Pow(2,23)-1), (int)(Math.Pow(2,23)-1));
                Console.WriteLine("24 bit min possible value is: {0}  (0x{1:X6})",-8388608, 0x800000);

                Console.WriteLine("");
                Console.WriteLine("{0}",title);
                Console.WriteLine("");            
                Console.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");

                // For example, start frame 3 with nBlockAlign 6 puts the stream at byte 12 of the
                // data chunk, which with a data offset of 44 is printed as file offset 0x38.
                msdata.Position=(nStart-1)*nBlockAlign;

                // initialize maxima and minima
                minLeftSample = Int32.MaxValue;
                minRightSample = Int32.MaxValue;
                maxLeftSample = Int32.MinValue;
                maxRightSample = Int32.MinValue;

                // These frame numbers and file offsets record where each extreme was found; the
                // strict comparisons below keep the earliest frame when a value repeats.
                int nlminsample=nStart;
                int nlmaxsample=nStart;
                int nrminsample=nStart;
                int nrmaxsample=nStart;

                long plmin=msdata.Position+wavdataposition;
                long plmax=msdata.Position+wavdataposition;
                long prmin=msdata.Position+wavdataposition;
                long prmax=msdata.Position+wavdataposition;


                // Each pass reads six bytes, three per channel, so the stream advances by one
                // 24-bit stereo frame per iteration.
                for (nc=nStart;nc<=nEnd;nc++){
                    long pos = msdata.Position+wavdataposition;


                    // The return values of these reads are not checked. The range check above
                    // keeps every chosen frame inside the data bytes that were read.
                    msdata.Read(leftChannelSample3,0,3);
                    msdata.Read(rightChannelSample3,0,3);
                    // manual sign extension in 2's complement arithmetic, from 24 bit value in left and right channels to  32 bit int
                    int leftChannelSample = ((leftChannelSample3[2] << 24 | leftChannelSample3[1] << 16 | leftChannelSample3[0] << 8 ) >> 8);
                    int rightChannelSample = ((rightChannelSample3[2] << 24 | rightChannelSample3[1] << 16 | rightChannelSample3[0] << 8 ) >> 8);

                    // This branch prints the three bytes in file order and the next branch
                    // reverses them, so bytes 56 34 12 show as 563412 here and as 123456 there.
                    if (usehex==true && littleendian==true){
                            Console.WriteLine(" {0,12:X2}  {1,12}    {2,11:X2}{3:X2}{4:X2}    {5,11:X2}{6:X2}{7:X2} ",
                                              pos, nc, leftChannelSample3[0], leftChannelSample3[1], leftChannelSample3[2], rightChannelSample3[0], rightChannelSample3[1], rightChannelSample3[2]);

                    }else if (usehex==true) {
                            Console.WriteLine(" {0,12:X2}  {1,12}    {2,11:X2}{3:X2}{4:X2}    {5,11:X2}{6:X2}{7:X2} ",
                                              pos, nc, leftChannelSample3[2], leftChannelSample3[1], leftChannelSample3[0], rightChannelSample3[2], rightChannelSample3[1], rightChannelSample3[0]);
                    } else {
                        // Byte offsets are always printed in hex; decimal mode applies only to the
                        // sign-extended sample values.
                        Console.WriteLine(" {0,12:X2}  {1,12}    {2,15}     {3,15}  ",
                                           pos, nc, leftChannelSample,rightChannelSample);
                    }


                    // The maxima start at Int32.MinValue and the minima at Int32.MaxValue, so the
                    // first sample always replaces both.
                    if (leftChannelSample > maxLeftSample){
                        maxLeftSample = leftChannelSample;
                        nlmaxsample=nc;
                        plmax=pos;
                    }

                    if (leftChannelSample < minLeftSample){
                        minLeftSample = leftChannelSample;
                        nlminsample=nc;
                        plmin=pos;
                    }

                    if (rightChannelSample > maxRightSample){
                        maxRightSample = rightChannelSample;
                        nrmaxsample=nc;
                        prmax=pos;
                    }

                    if (rightChannelSample < minRightSample){
                        minRightSample = rightChannelSample;
                        nrminsample=nc;
                        prmin=pos;
                    }

                }

                Console.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");
                Console.WriteLine("");
                Console.WriteLine("Left Channel Max:");
                // ToString("X8") of a sign-extended value keeps all 32 bits, so dropping its first
                // two digits leaves the 24-bit pattern. For example, -1 gives FFFFFFFF and prints
                // FFFFFF; the X6 specifier has no effect on the resulting string.
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   plmax,nlmaxsample,maxLeftSample,maxLeftSample.ToString("X8").Substring(2));
                Console.WriteLine("Left Channel Min:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   plmin, nlminsample,minLeftSample,minLeftSample.ToString("X8").Substring(2));
                Console.WriteLine("");
                Console.WriteLine("Right Channel Max:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   prmax,nrmaxsample,maxRightSample, maxRightSample.ToString("X8").Substring(2));
                Console.WriteLine("Right Channel Min:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   prmin, nrminsample,minRightSample, minRightSample.ToString("X8").Substring(2));

            } else {

                Console.WriteLine("16 bit max possible value is:  {0}  (0x{1:X4})",32767, 32767);
                // (short)(-32768) is formatted as a 16-bit value, so X4 prints 8000 rather than
                // the eight digits an int would give.
                Console.WriteLine("16 bit min possible value is: {0}  (0x{1:X4})",-32768, (short)(-32768));

                Console.WriteLine("");
                Console.WriteLine("{0}",title);
                Console.WriteLine("");            
                Console.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");

                // br wraps msdata, so setting this position also moves msdata. The plmin..prmax
                // lines below read that same position.
                br.BaseStream.Position=(nStart-1)*nBlockAlign;


                // initialize maxima and minima
                minLeftI16Sample = 32767;
                minRightI16Sample = 32767;
                maxLeftI16Sample = -32768;
                maxRightI16Sample = -32768;

                int nlminsample=nStart;
                int nlmaxsample=nStart;
                int nrminsample=nStart;
                int nrmaxsample=nStart;

                long plmin=msdata.Position+wavdataposition;
                long plmax=msdata.Position+wavdataposition;
                long prmin=msdata.Position+wavdataposition;
                long prmax=msdata.Position+wavdataposition;


                // ReadInt16 reads little endian, so each pass uses four bytes and yields both
                // channel values of one frame.
                for (nc=nStart;nc<=nEnd;nc++){
                    long pos = br.BaseStream.Position+wavdataposition;
                    short leftChannelI16Sample = br.ReadInt16();
                    short rightChannelI16Sample = br.ReadInt16();

                    if (usehex==true && littleendian==true){
                            // Swapping the two bytes makes X4 print them in file order, for
                            // example the value 0x1234, stored as 34 12, prints as 3412. The masks
                            // stop the sign bits of negative values from reaching the upper byte.
                            short lefthld=(short)(((leftChannelI16Sample & 0xFF) << 8) | ((leftChannelI16Sample >> 8) & 0xFF));
                            short righthld=(short)(((rightChannelI16Sample & 0xFF) << 8) | ((rightChannelI16Sample >> 8) & 0xFF));
                            Console.WriteLine("  {0,10:X2}  {1,11}      {2,15:X4}     {3,15:X4}  ",
                                              pos, nc, lefthld, righthld);
                    }else if (usehex==true) {
                            // X4 on a short prints its two's complement pattern, for example -1
                            // prints as FFFF.
                            Console.WriteLine("  {0,10:X2}  {1,11}      {2,15:X4}     {3,15:X4}  ",
                                              pos, nc, leftChannelI16Sample, rightChannelI16Sample);
                    } else {

                        Console.WriteLine("  {0,10:X2}  {1,11}      {2,15}     {3,15}  ",
                                           pos, nc, leftChannelI16Sample,rightChannelI16Sample);
                    }

                    if (leftChannelI16Sample > maxLeftI16Sample){
                        maxLeftI16Sample = leftChannelI16Sample;
                        nlmaxsample=nc;
                        plmax=pos;
                    }

                    if (leftChannelI16Sample < minLeftI16Sample){
                        minLeftI16Sample = leftChannelI16Sample;
                        nlminsample=nc;
                        plmin=pos;
                    }

                    if (rightChannelI16Sample > maxRightI16Sample){
                        maxRightI16Sample = rightChannelI16Sample;
                        nrmaxsample=nc;
                        prmax=pos;
                    }

                    if (rightChannelI16Sample < minRightI16Sample){
                        minRightI16Sample = rightChannelI16Sample;
                        nrminsample=nc;
                        prmin=pos;
                    }

                }

                Console.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");
                Console.WriteLine("");
                Console.WriteLine("Left Channel Max:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   plmax,nlmaxsample,maxLeftI16Sample, maxLeftI16Sample);
                Console.WriteLine("Left Channel Min:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   plmin, nlminsample,minLeftI16Sample,minLeftI16Sample);
                Console.WriteLine("");
                Console.WriteLine("Right Channel Max:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   prmax,nrmaxsample,maxRightI16Sample, maxRightI16Sample);
                Console.WriteLine("Right Channel Min:");
                Console.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   prmin, nrminsample,minRightI16Sample, minRightI16Sample);
            }

        }

        Console.WriteLine("");
        Console.Write("Write output to file?  ");
        string writefile=Console.ReadLine().ToUpper();
        // The file pass does not depend on the console choice; it rebuilds the listing and the
        // extremes from the start frame.
        if (writefile.Equals("Y")){

            Console.WriteLine("Creating file with sample data ...");
            
            // open log file for writing
            msdata.Position=0;
            // StreamWriter with a path creates the file or overwrites an existing one, and the
            // using block flushes and closes it even if a write throws.
            using (StreamWriter mylog = new StreamWriter(outfile)){
            
            mylog.WriteLine("File:  {0}",filename);
            mylog.WriteLine("");
            mylog.WriteLine("Sampling Frequency: {0}     Bits Per Sample:  {1} ",nSamplesPerSec, nBitsPerSample);
            mylog.WriteLine("Channels: {0}    nBlockAlign: {1}   wavdata size: {2} bytes",nchannels, nBlockAlign, wavdatalength);
            mylog.WriteLine("Duration: {0:F3} sec    Samples: {1}    Time between samples: {2:F4} ms",duration, numberOfSamples, 1000.0/nSamplesPerSec);
            mylog.WriteLine("Byte position at start of samples: {0} bytes  (0x{1:X2})",wavdataposition, wavdataposition);

            mylog.WriteLine("");
            mylog.WriteLine("Chosen first sample to display:  {0}   ({1:F3} ms)",nStart,(1000.0*(nStart-1.0)/nSamplesPerSec));
            mylog.WriteLine("Chosen end  sample to display:  {0}   ({1:F3} ms)",nEnd,  (1000.0*(nEnd-1.0)/nSamplesPerSec));
            mylog.WriteLine("");

            // The body repeats the console pass with mylog in place of Console, so a format or
            // logic change made in one pass has to be made in the other as well.
            if (nBitsPerSample==24){

                mylog.WriteLine("24 bit max possible value is:  {0}  (0x{1:X6})",(int)(Math.Pow(2,23)-1), (int)(Math.Pow(2,23)-1));
                mylog.WriteLine("24 bit min possible value is: {0}  (0x{1:X6})",-8388608, 0x800000);

                mylog.WriteLine("");
                mylog.WriteLine("{0}",title);
                mylog.WriteLine("");            
                mylog.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");

                msdata.Position=(nStart-1)*nBlockAlign;

                // initialize maxima and minima
                minLeftSample = Int32.MaxValue;
                minRightSample = Int32.MaxValue;
                maxLeftSample = Int32.MinValue;
                maxRightSample = Int32.MinValue;

                int nlminsample=nStart;
                int nlmaxsample=nStart;
                int nrminsample=nStart;
                int nrmaxsample=nStart;

                long plmin=msdata.Position+wavdataposition;
                long plmax=msdata.Position+wavdataposition;
                long prmin=msdata.Position+wavdataposition;
                long prmax=msdata.Position+wavdataposition;


                for (nc=nStart;nc<=nEnd;nc++){
                    long pos = msdata.Position+wavdataposition;

                    // show bytes
                    msdata.Read(leftChannelSample3,0,3);
                    msdata.Read(rightChannelSample3,0,3);

                    // This uses the same sign extension as the console pass, so both outputs show
                    // identical values for the same bytes.
                    int leftChannelSample = ((leftChannelSample3[2] << 24 | leftChannelSample3[1] << 16 | leftChannelSample3[0] << 8 ) >> 8);
                    int rightChannelSample = ((rightChannelSample3[2] << 24 | rightChannelSample3[1] << 16 | rightChannelSample3[0] << 8 ) >> 8);

                    if (usehex==true && littleendian==true){
                            mylog.WriteLine(" {0,12:X2}  {1,12}    {2,11:X2}{3:X2}{4:X2}    {5,11:X2}{6:X2}{7:X2} ",
                                              pos, nc, leftChannelSample3[0], leftChannelSample3[1], leftChannelSample3[2], rightChannelSample3[0], rightChannelSample3[1], rightChannelSample3[2]);
                    }else if (usehex==true) {
                            mylog.WriteLine(" {0,12:X2}  {1,12}    {2,11:X2}{3:X2}{4:X2}    {5,11:X2}{6:X2}{7:X2} ",
                                              pos, nc, leftChannelSample3[2], leftChannelSample3[1], leftChannelSample3[0], rightChannelSample3[2], rightChannelSample3[1], rightChannelSample3[0]);
                    } else {
                        mylog.WriteLine(" {0,12:X2}  {1,12}    {2,15}     {3,15}  ",
                                           pos, nc, leftChannelSample,rightChannelSample);
                    }

                    if (leftChannelSample > maxLeftSample){
                        maxLeftSample = leftChannelSample;
                        nlmaxsample=nc;
                        plmax=pos;
                    }

                    if (leftChannelSample < minLeftSample){
                        minLeftSample = leftChannelSample;
                        nlminsample=nc;
                        plmin=pos;
                    }

                    if (rightChannelSample > maxRightSample){
                        maxRightSample = rightChannelSample;
                        nrmaxsample=nc;
                        prmax=pos;
                    }

                    if (rightChannelSample < minRightSample){
                        minRightSample = rightChannelSample;
                        nrminsample=nc;
                        prmin=pos;
                    }

                }

                mylog.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");
                mylog.WriteLine("");
                mylog.WriteLine("Left Channel Max:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   plmax,nlmaxsample,maxLeftSample,maxLeftSample.ToString("X8").Substring(2));
                mylog.WriteLine("Left Channel Min:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   plmin, nlminsample,minLeftSample,minLeftSample.ToString("X8").Substring(2));
                mylog.WriteLine("");
                mylog.WriteLine("Right Channel Max:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   prmax,nrmaxsample,maxRightSample, maxRightSample.ToString("X8").Substring(2));
                mylog.WriteLine("Right Channel Min:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X6})",
                                   prmin, nrminsample,minRightSample, minRightSample.ToString("X8").Substring(2));

            } else {

                mylog.WriteLine("16 bit max possible value is:  {0}  (0x{1:X4})",32767, 32767);
                mylog.WriteLine("16 bit min possible value is: {0}  (0x{1:X4})",-32768, (short)(-32768));

                mylog.WriteLine("");
                mylog.WriteLine("{0}",title);
                mylog.WriteLine("");            
                mylog.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");

                // Setting br.BaseStream also moves msdata, so the plmin to prmax offsets below
                // start at the chosen frame.
                br.BaseStream.Position=(nStart-1)*nBlockAlign;

                // initialize maxima and minima
                minLeftI16Sample = 32767;
                minRightI16Sample = 32767;
                maxLeftI16Sample = -32768;
                maxRightI16Sample = -32768;

                int nlminsample=nStart;
                int nlmaxsample=nStart;
                int nrminsample=nStart;
                int nrmaxsample=nStart;

                long plmin=msdata.Position+wavdataposition;
                long plmax=msdata.Position+wavdataposition;
                long prmin=msdata.Position+wavdataposition;
                long prmax=msdata.Position+wavdataposition;


                for (nc=nStart;nc<=nEnd;nc++){
                    // pos comes from br's stream, which is msdata, so these offsets are computed
                    // the same way as in the 24-bit pass.
                    long pos = br.BaseStream.Position+wavdataposition;
                    short leftChannelI16Sample = br.ReadInt16();
                    short rightChannelI16Sample = br.ReadInt16();

                    if (usehex==true && littleendian==true){
                            short lefthld=(short)(((leftChannelI16Sample & 0xFF) << 8) | ((leftChannelI16Sample >> 8) & 0xFF));
                            short righthld=(short)(((rightChannelI16Sample & 0xFF) << 8) | ((rightChannelI16Sample >> 8) & 0xFF));
                            mylog.WriteLine("  {0,10:X2}  {1,11}      {2,15:X4}     {3,15:X4}  ",
                                              pos, nc, lefthld, righthld);
                    }else if (usehex==true) {
                            mylog.WriteLine("  {0,10:X2}  {1,11}      {2,15:X4}     {3,15:X4}  ",
                                              pos, nc, leftChannelI16Sample, rightChannelI16Sample);
                    } else {

                        mylog.WriteLine("  {0,10:X2}  {1,11}      {2,15}     {3,15}  ",
                                           pos, nc, leftChannelI16Sample,rightChannelI16Sample);
                    }

                    if (leftChannelI16Sample > maxLeftI16Sample){
                        maxLeftI16Sample = leftChannelI16Sample;
                        nlmaxsample=nc;
                        plmax=pos;
                    }

                    if (leftChannelI16Sample < minLeftI16Sample){
                        minLeftI16Sample = leftChannelI16Sample;
                        nlminsample=nc;
                        plmin=pos;
                    }

                    if (rightChannelI16Sample > maxRightI16Sample){
                        maxRightI16Sample = rightChannelI16Sample;
                        nrmaxsample=nc;
                        prmax=pos;
                    }

                    if (rightChannelI16Sample < minRightI16Sample){
                        minRightI16Sample = rightChannelI16Sample;
                        nrminsample=nc;
                        prmin=pos;
                    }

                }

                mylog.WriteLine("     Byte(hex)      Sample #        Left Channel       Right Channel");
                mylog.WriteLine("");
                mylog.WriteLine("Left Channel Max:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   plmax,nlmaxsample,maxLeftI16Sample, maxLeftI16Sample);
                mylog.WriteLine("Left Channel Min:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   plmin, nlminsample,minLeftI16Sample,minLeftI16Sample);
                mylog.WriteLine("");
                mylog.WriteLine("Right Channel Max:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   prmax,nrmaxsample,maxRightI16Sample, maxRightI16Sample);
                mylog.WriteLine("Right Channel Min:");
                mylog.WriteLine("Position: {0,-12:X2}  Sample: {1,-12}  Value: {2,-9}  (0x{3:X4})",
                                   prmin, nrminsample,minRightI16Sample, minRightI16Sample);
            }

            }

        }

        // Closing br also closes msdata; this line is reached only when Main has not returned at
        // an earlier check.
        br.Close();

    } // end of Main

    /// <summary>
    /// Returns false at once when the lengths differ, so a short read at end of file never matches
    /// a tag; otherwise it compares byte by byte and stops at the first difference. Two empty
    /// arrays compare equal.
    /// </summary>
    private static bool CompareBytearrays(byte[] a, byte[] b){
        int i=0;
        if (a.Length!=b.Length) return false;
        foreach (byte f in a){
            if (f!=b[i]) return false;
            i++;
        }
        return true;
    }

    /// <summary>
    /// Streams the data through a CryptoStream into Stream.Null, so nothing is stored;
    /// FlushFinalBlock completes the transform, after which sha1.Hash holds the 20-byte digest.
    /// </summary>
    private static byte[] sha1hash(byte[] data){
        SHA1 sha1 = SHA1.Create();
        CryptoStream cs= new CryptoStream(Stream.Null, sha1, CryptoStreamMode.Write);
        cs.Write(data, 0, data.Length);
        cs.FlushFinalBlock();
        return sha1.Hash;
    }

    /// <summary>
    /// Prints each byte as two hex digits with a line break after every 24, so a 20-byte hash fits
    /// on one line, which the WriteLine after the loop ends.
    /// </summary>
    private static void displayBytes(byte[] data){
        for (int j=1; j<=data.Length;j++){
            Console.Write("{0:X2} ",data[j-1]);
            if (j % 24 == 0) Console.WriteLine("");
        }
        Console.WriteLine();
    }

    /// <summary>
    /// Prints a title with the byte count, then the bytes sixteen per row, so 80 preview bytes give
    /// five full rows. A partial last row is left open for the caller's next output.
    /// </summary>
    private static void showBytes(string info,byte[] data){
        Console.WriteLine("{0}  [{1} bytes]",info,data.Length);
        for (int j=1; j<=data.Length;j++){
            Console.Write("{0:X2}  ",data[j-1]);
            if (j % 16 == 0) Console.WriteLine();         
        }
    }

} // end of riff44 class
