/*
 * Exercises Env's INI-style settings: SetEnv stores a value under a section and key, and GetEnv
 * copies a stored value into the caller's StringBuilder. Each test points the static Env.filePath
 * at a new temporary file before calling Env, so tests share no settings.
 */
using RenbeNor.LIB;
using System;
using System.IO;
using System.Text;
using Xunit;

namespace RenbeNor.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SetEnvIsReadBackAndKeepsOtherKeys()
        {
            Env.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            File.WriteAllLines(Env.filePath, new[] { "[DATABASE]", "IP=127.0.0.1", "TABLE=PopDatabase", "", "[TIMESYNC]", "ISSYNC=0" });
            StringBuilder sb = new StringBuilder(255);

            // Replaces one existing key and adds new keys to both sections, so the reads below can
            // show that the untouched TABLE and ISSYNC keys survive.
            Env.SetEnv("DATABASE", "IP", "10.1.2.3");
            Env.SetEnv("DATABASE", "ACCOUNT", "sa");
            Env.SetEnv("TIMESYNC", "SYNCTIME", "07");

            Env.GetEnv("DATABASE", "IP", sb);
            Assert.Equal("10.1.2.3", sb.ToString());
            Env.GetEnv("DATABASE", "ACCOUNT", sb);
            Assert.Equal("sa", sb.ToString());
            Env.GetEnv("DATABASE", "TABLE", sb);
            Assert.Equal("PopDatabase", sb.ToString());
            Env.GetEnv("TIMESYNC", "ISSYNC", sb);
            Assert.Equal("0", sb.ToString());
            Env.GetEnv("TIMESYNC", "SYNCTIME", sb);
            Assert.Equal("07", sb.ToString());
        }

        [Fact]
        public void MissingKeyLeavesBufferEmpty()
        {
            Env.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
            File.WriteAllLines(Env.filePath, new[] { "[DATABASE]", "IP=127.0.0.1" });
            // The buffer starts non-empty to show that GetEnv clears it when the section has no
            // such key.
            StringBuilder sb = new StringBuilder("이전 값");

            Env.GetEnv("TIMESYNC", "IP", sb);

            Assert.Equal("", sb.ToString());
        }
    }
}
