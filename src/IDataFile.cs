/// <summary>
/// Data goes in and out as one byte array per call.
/// </summary>
public interface IDataFile
{
    byte[] readData();
    void writeData(byte[] data);
}
