using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Xunit;

namespace Automizer.Tests
{
    public class StoredDataTests
    {
        // The password SaveKonfig and LadeKonfiguration use.
        private const string Passwort = "ENCRYPTION_KEY_PLACEHOLDER";

        private static T WriteAndRead<T>(T data)
        {
            var xs = new XmlSerializer(typeof(T));
            using (var sw = new StringWriter())
            {
                xs.Serialize(sw, data);
                using (var sr = new StringReader(sw.ToString()))
                {
                    return (T)xs.Deserialize(sr);
                }
            }
        }

        [Fact]
        public void Settings_are_stored_encrypted_and_read_back()
        {
            var gespeichert = new Config_Data
            {
                RegName = Encryption.EncryptString("Jürgen Öztürk-Maß 42", Passwort),
                CA = Encryption.EncryptString("7", Passwort),
                Autostart = true
            };

            var gelesen = WriteAndRead(gespeichert);

            Assert.NotEqual("Jürgen Öztürk-Maß 42", gelesen.RegName);
            Assert.Equal("Jürgen Öztürk-Maß 42", Encryption.DecryptString(gelesen.RegName, Passwort));
            Assert.Equal(7, Convert.ToInt32(Encryption.DecryptString(gelesen.CA, Passwort)));
            Assert.True(gelesen.Autostart);
        }

        [Fact]
        public void Decrypting_with_another_password_throws()
        {
            // LadeKonfiguration's catch resets the settings only because this throws.
            var verschluesselt = Encryption.EncryptString("1234", Passwort);

            Assert.ThrowsAny<CryptographicException>(() => Encryption.DecryptString(verschluesselt, "anderes Passwort"));
        }

        [Fact]
        public void Jobs_file_keeps_each_job()
        {
            var zuletzt = new DateTime(2026, 3, 1, 8, 30, 15, DateTimeKind.Local);
            var aufgaben = new ObservableCollection<if_file>
            {
                new if_file
                {
                    Name = "Fotos sichern", IfMode = 0, Mode = 1000, Option_Exists = 1,
                    Ordner_Original = @"C:\Fotos", Ordner_Ziel = @"D:\Sicherung", Option_Unterordner = true,
                    Liste_Include = new List<string> { ".jpg", ".png" }, Liste_Exclude = new List<string> { "tmp" },
                    Zuletzt = zuletzt
                },
                new if_file
                {
                    Name = "Hotkey", IfMode = 1, Mode = 4005, URL = "https://example.org/",
                    Hotkey = 65, Option_STRG = true, Option_Shift = true,
                    Liste_Include = new List<string>(), Liste_Exclude = new List<string>()
                },
                new if_file { Name = "Timer", IfMode = 2, Timer = 3, TimerMode = 2, Mode = 4001 }
            };

            var gelesen = WriteAndRead(aufgaben);

            Assert.Equal(3, gelesen.Count);
            var ordner = gelesen[0];
            Assert.Equal(("Fotos sichern", 0, 1000, 1), (ordner.Name, ordner.IfMode, ordner.Mode, ordner.Option_Exists));
            Assert.Equal((@"C:\Fotos", @"D:\Sicherung", true), (ordner.Ordner_Original, ordner.Ordner_Ziel, ordner.Option_Unterordner));
            Assert.Equal(new[] { ".jpg", ".png" }, ordner.Liste_Include);
            Assert.Equal(new[] { "tmp" }, ordner.Liste_Exclude);
            Assert.Equal(zuletzt, ordner.Zuletzt);
            var hotkey = gelesen[1];
            Assert.Equal((1, 4005, "https://example.org/"), (hotkey.IfMode, hotkey.Mode, hotkey.URL));
            Assert.Equal((65, true, false, true, false), (hotkey.Hotkey, hotkey.Option_STRG, hotkey.Option_Alt, hotkey.Option_Shift, hotkey.Option_Windows));
            Assert.Equal((2, 3, 2, 4001), (gelesen[2].IfMode, gelesen[2].Timer, gelesen[2].TimerMode, gelesen[2].Mode));
        }
    }
}
