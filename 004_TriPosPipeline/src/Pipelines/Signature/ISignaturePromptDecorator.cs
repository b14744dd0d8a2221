/*
 * Decorator contract that exposes the wrapped ISignaturePrompt. Because it is settable, one
 * wrapper can be chained around another.
 */
namespace TriPos.Pipeline.Pipelines.Signature
{
    public interface ISignaturePromptDecorator
    {
        ISignaturePrompt WrappedPrompt { get; set; }
    }
}
