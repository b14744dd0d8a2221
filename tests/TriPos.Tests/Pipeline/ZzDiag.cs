using System;
using System.Linq;
using System.Reflection;
using Funq;
using ServiceStack;
using Xunit;
namespace TriPos.Tests.Pipeline
{
    public static class ZzScratch
    {
        public static void Register(Container c)
        {
            var fa = new log4net.Appender.FileAppender { File = "/tmp/pipeline2_scratch/log.txt", AppendToFile = false, Layout = new log4net.Layout.PatternLayout("%date %level %logger %message %exception%newline") };
            fa.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(fa);
            var m = typeof(TriPos.SelfHostService.AppHost).GetMethod("RegisterClosedImplementations", BindingFlags.NonPublic | BindingFlags.Static);
            m.Invoke(null, new object[] { c, typeof(TriPos.Pipeline.Pipelines.IOperation<>), ReuseScope.None });
            c.RegisterAutoWired<TriPos.Pipeline.Processes.Transactions.TransactionFlowFactory>().ReusedWithin(ReuseScope.None);
            c.RegisterAutoWiredAs<TriPos.Pipeline.Processes.CardRead.CardDataProvider, TriPos.Pipeline.Processes.CardRead.ICardDataProvider>();
        }
    }
}
