using Xunit;

namespace Game.Tests
{
    public class SavedDataTests
    {
        [Fact]
        public void Saved_keys_are_read_back_by_the_next_run()
        {
            var folder = World.NewDataFolder();
            World.Run(() =>
            {
                DataManager.SetKey("PlayerName", "default");
                DataManager.SetKey("PlayerLevel", 3);
                DataManager.SetKey("SceneUnlocked-1", true);
                DataManager.SetKey("Gone", 1);
                DataManager.DeleteKey("Gone");
            }, folder);
            World.Run(() =>
            {
                Assert.Equal("default", DataManager.GetKey("PlayerName", ""));
                Assert.Equal(3, DataManager.GetKey("PlayerLevel", 1));
                Assert.True(DataManager.GetKey("SceneUnlocked-1", false));
                Assert.False(DataManager.HasKey("Gone"));
                var file = DataManager.OpenFile("save.bin", "rw");
                file.writeData(new byte[] { 1, 2 });
                Assert.Equal(new byte[] { 1, 2 }, file.readData());
            }, folder);
        }
    }
}
