using UnityEngine;
using Xunit;

namespace Civilization.Tests.Framework
{
    [Collection("UnityEngine player loop")]
    public class RepeatStatementTests
    {
        [Fact]
        public void ATextCountsAsRepeatedOnlyForItsOwnTime()
        {
            // As CommonMessageService's filtered broadcasts: a repeat within the configured
            // duration is dropped, a later one is shown again.
            RepeatStatement statements = new RepeatStatement();
            statements.InsertStatement("short", 1f);
            statements.InsertStatement("long", 3f);
            Assert.True(statements.Contains("short"));
            Assert.False(statements.Contains("other"));

            Time.Advance(1.5f);
            statements.Update();
            Assert.False(statements.Contains("short"));
            Assert.True(statements.Contains("long"));

            statements.InsertStatement("short", 1f);
            Assert.True(statements.Contains("short"));
        }
    }
}
