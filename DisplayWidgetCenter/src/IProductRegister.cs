/*
 * Receives the status code from a product registration attempt.
 */
namespace DisplayWidgetCenter
{
    public interface IProductRegister
    {
        void RegisterProductResult(int statusCode);
    }
}
