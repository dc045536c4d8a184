using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using InterCode;

public sealed class ProgramDataLoader
{
    public ProgramData LoadProgramData(string fileName)
    {
        try
        {
            IFormatter formatter = new BinaryFormatter();
            Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            ProgramData data = (ProgramData)formatter.Deserialize(stream);
            stream.Close();
            return data;
        }
        catch
        {
            return new ProgramData();
        }
    }
}
