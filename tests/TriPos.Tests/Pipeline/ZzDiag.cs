using System;
using System.Linq;
using ServiceStack;
using Xunit;
namespace TriPos.Tests.Pipeline
{
    [Collection(StartedProgram.Name)]
    public class ZzDiag
    {
        public ZzDiag(StartedProgram p) { }
        [Fact]
        public void Diag()
        {
            var msg = "";
            foreach (var t in typeof(TriPos.Api.Services.SaleService).GetConstructors()[0].GetParameters().Select(p => p.ParameterType))
            {
                try { var o = HostContext.Container.Resolve(t); msg += t.Name + ": " + (o == null ? "null" : "ok") + "\n"; }
                catch (Exception e) { msg += t.Name + ": " + e.GetType().Name + " " + e.Message + " " + e.InnerException?.Message + "\n"; }
            }
            Assert.Fail(msg);
        }
    }
}
