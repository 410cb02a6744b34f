using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SwUpdates;
using Xunit;

namespace Tests.SwUpdates
{
    public class PersistentMembersTests
    {
        // The flags an update keeps between runs survive the standard binary serializer, even with
        // a view (here the test itself) listening to them.
        [Fact]
        public void Flags_RoundTripThroughTheBinarySerializer()
        {
            SwUpdatePersistentMembers flags = new SwUpdatePersistentMembers();
            flags.Downloaded = true;
            flags.Viewed = true;
            flags.PropertyChanged += OnFlagChanged;

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, flags);
            stream.Position = 0;
            SwUpdatePersistentMembers restored = (SwUpdatePersistentMembers)formatter.Deserialize(stream);

            Assert.True(restored.Downloaded && restored.Viewed);
            Assert.False(restored.Ignore || restored.Installed || restored.Presented);
        }

        void OnFlagChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
