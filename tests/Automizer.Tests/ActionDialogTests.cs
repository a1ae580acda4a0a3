using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Automizer.Tests
{
    public class ActionDialogTests
    {
        private static readonly XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XElement Named(string name)
        {
            var xaml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "src", "job_konfig_then.xaml"));
            return xaml.Descendants().Single(e => (string)e.Attribute(x + "Name") == name);
        }

        [Fact]
        public void Exists_choices_stand_at_the_index_the_code_reads()
        {
            // BuildAufgabe stores sb_Exists.SelectedIndex as Option_Exists; ThenDo and CheckIf
            // read it with the meanings of the Option_Exists constants.
            var choices = Named("sb_Exists").Elements().Select(e => (string)e.Attribute("Content")).ToList();

            Assert.Equal("Überspringen", choices[Option_Exists.skip]);
            Assert.Equal("Umbenennen", choices[Option_Exists.rename]);
            Assert.Equal("Überschreiben", choices[Option_Exists.overwrite]);
        }

        [Fact]
        public void Action_list_opens_on_copy()
        {
            // BuildAufgabe and Sb_AuswahlAktion_SelectionChanged read the selected item's name:
            // with nothing selected, OK ends the program and the trigger's locks are never applied.
            var actions = Named("sb_AuswahlAktion");
            var start = actions.Elements().ElementAt((int?)actions.Attribute("SelectedIndex") ?? -1);

            Assert.Equal("file_copy", (string)start.Attribute(x + "Name"));
        }
    }
}
