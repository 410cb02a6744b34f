using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using BitsLib;
using Xunit;

namespace Tests.BitsLib
{
    // BitsJob over a job that answers GetProgress and GetState as the BITS service would.
    public class BitsJobTests
    {
        class FakeJob : RealProxy
        {
            public BG_JOB_PROGRESS Progress;
            public BG_JOB_STATE State;

            public FakeJob() : base(typeof(IBackgroundCopyJob)) { }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                object[] args = call.Args;
                if (call.MethodName == "GetProgress") args[0] = Progress;
                if (call.MethodName == "GetState") args[0] = State;
                return new ReturnMessage(null, args, args.Length, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void ProgressAndState()
        {
            FakeJob fake = new FakeJob();
            BitsJob job = new BitsJob((IBackgroundCopyJob)fake.GetTransparentProxy());

            fake.Progress.BytesTotal = BitsManager.BG_SIZE_UNKNOWN;
            Assert.Equal(0, job.ComputePercentComplete());
            fake.Progress.BytesTotal = 0;
            Assert.Equal(0, job.ComputePercentComplete());
            fake.Progress.BytesTotal = 2048;
            fake.Progress.BytesTransferred = 512;
            Assert.Equal(25, job.ComputePercentComplete());

            fake.State = BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED;
            Assert.Equal(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED, job.GetState());
        }
    }
}
