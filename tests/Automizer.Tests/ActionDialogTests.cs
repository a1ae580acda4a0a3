using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Automizer.Tests
{
    public class ActionDialogTests
    {
        [Fact]
        public void Exists_choices_stand_at_the_index_the_code_reads()
        {
            // BuildAufgabe stores sb_Exists.SelectedIndex as Option_Exists; ThenDo and CheckIf
            // read it with the meanings of the Option_Exists constants.
            var xaml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "src", "job_konfig_then.xaml"));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var sbExists = xaml.Descendants().Single(e => (string)e.Attribute(x + "Name") == "sb_Exists");
            var choices = sbExists.Elements().Select(e => (string)e.Attribute("Content")).ToList();

            Assert.Equal("Überspringen", choices[Option_Exists.skip]);
            Assert.Equal("Umbenennen", choices[Option_Exists.rename]);
            Assert.Equal("Überschreiben", choices[Option_Exists.overwrite]);
        }
    }
}
