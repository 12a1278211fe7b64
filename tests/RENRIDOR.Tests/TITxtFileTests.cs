using System;
using System.IO;
using Telveren.TI;
using Xunit;

namespace RENRIDOR.Tests
{
    public class TITxtFileTests
    {
        const string Image = "@F000\n31 40 00 03 B2 40\n80 5A 20 01\n@FFFE\n00 F0\nq\n";

        static string Write(string text)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void ReadsEnBlocAndLinewiseAndWritesBack()
        {
            string file = Write(Image);

            DataChunk[] blocks = TITxtFileReader.ReadEnBloc(file);
            Assert.Equal(2, blocks.Length);
            Assert.Equal(0xF000u, blocks[0].Address);
            Assert.Equal(new byte[] { 0x31, 0x40, 0x00, 0x03, 0xB2, 0x40, 0x80, 0x5A, 0x20, 0x01 }, blocks[0].Data);
            Assert.Equal(0xFFFEu, blocks[1].Address);

            DataChunk[] lines = TITxtFileReader.ReadEnBloc(file, true);
            Assert.Equal(new uint[] { 0xF000, 0xF006, 0xFFFE }, Array.ConvertAll(lines, c => c.Address));

            string copy = Path.GetTempFileName();
            TITxtFileWriter.WriteEnBloc(copy, blocks, 16);
            DataChunk[] again = TITxtFileReader.ReadEnBloc(copy);
            Assert.Equal(blocks.Length, again.Length);
            for (int i = 0; i < blocks.Length; i++)
            {
                Assert.Equal(blocks[i].Address, again[i].Address);
                Assert.Equal(blocks[i].Data, again[i].Data);
            }
        }

        [Fact]
        public void EnumeratorGivesOneChunkPerDataLine()
        {
            var reader = new TITxtFileReader(Write(Image));
            Assert.True(reader.MoveNext());
            Assert.Equal(0xF000u, ((DataChunk)reader.Current).Address);
            Assert.True(reader.MoveNext());
            Assert.Equal(0xF006u, ((DataChunk)reader.Current).Address);
        }

        [Fact]
        public void EmptyLineThrows()
        {
            string file = Write("@F000\n\n31 40\nq\n");
            Assert.Throws<IndexOutOfRangeException>(() => TITxtFileReader.ReadEnBloc(file));
        }
    }
}
