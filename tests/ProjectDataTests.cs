/*
 * Checks that program data written by SaveProgramData reads back intact. A plain BinaryFormatter
 * reads the file back, so screens, control flags, event code and project properties must all
 * survive. A ProgramDataLoader read must accept the types program data holds and raise
 * SerializationException when the file holds any other type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using InterCode;
using Xunit;

public class ProjectDataTests
{
    [Fact]
    public void SavedProjectReadsBackWithScreensAndProperties()
    {
        ProgramData pd = new ProgramData();
        HMICtr screen = new HMICtr("Screen1");
        screen.type = "HMIScrStruct";
        screen.startUpPage = true;
        HMICtr label = new HMICtr("label1");
        label.type = "Label";
        label.variable = "Motor";
        label.eventsCode.Add("label1_Click", "x = 1;");
        pd.HMIScreens.Add("Screen1", new List<HMICtr> { screen, label });
        pd.ChangeProperties(6, "9000");
        // A second change at the same index replaces the first, so index 6 reads "9100".
        pd.ChangeProperties(6, "9100");
        string file = Path.GetTempFileName();
        pd.SaveProgramData(file);

        ProgramData back;
        using (FileStream s = File.OpenRead(file))
            back = (ProgramData)new BinaryFormatter().Deserialize(s);
        File.Delete(file);

        Assert.Equal("9100", back.projectProperties[6]);
        List<HMICtr> ctrs = back.HMIScreens["Screen1"];
        Assert.True(ctrs[0].startUpPage);
        Assert.Equal("Motor", ctrs[1].variable);
        Assert.Equal("x = 1;", ctrs[1].eventsCode["label1_Click"]);
    }

    [Fact]
    public void ProgramFileLoadsOnlyWhatProgramDataHolds()
    {
        string file = Path.GetTempFileName();
        try
        {
            ProgramData pd = new ProgramData();
            // A driver entry of an int, a host string and a string list, all of which the loader
            // accepts.
            pd.DriversData.Add(0, new ArrayList { 8, "127.0.0.1", new List<string> { "in0" } });
            pd.SaveProgramData(file);
            Assert.Equal("in0", ((List<string>)new ProgramDataLoader().LoadProgramData(file).DriversData[0][2])[0]);

            // A type that program data does not hold is refused.
            pd.DriversData[0].Add(new Version(1, 0));
            pd.SaveProgramData(file);
            Assert.Throws<SerializationException>(() => new ProgramDataLoader().LoadProgramData(file));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
