using System;
using System.Threading;
using Xunit;
using ZALVINIA;

namespace Tests.ZALVINIA
{
    // SingletonApp.Run is not reached here: its type initializer calls user32's
    // RegisterWindowMessage, which Mono does not have.
    public class SingleInstanceTests
    {
        [Fact]
        public void InitMutex_ALaterStartWaitsUntilInitEnd()
        {
            InitMutex first = new InitMutex("ZalviniaTest.Initializing");
            first.InitBegin();
            Thread later = new Thread(() => new InitMutex("ZalviniaTest.Initializing").WaitForInitComplete());
            later.Start();
            Assert.False(later.Join(300));
            first.InitEnd();
            Assert.True(later.Join(5000));
            // With no first instance there is nothing to wait for: Program swallows this.
            Assert.ThrowsAny<Exception>(() => new InitMutex("ZalviniaTest.None").WaitForInitComplete());
        }
    }
}
