// Stand-in for Marvin.JsonPatch's Operation<T> (not served): the Microsoft.AspNetCore.JsonPatch operation under Marvin's name.
namespace Marvin.JsonPatch.Operations
{
    public class Operation<TModel> : Microsoft.AspNetCore.JsonPatch.Operations.Operation<TModel> where TModel : class
    {
        public Operation()
        {
        }

        public Operation(string op, string path, string from, object value) : base(op, path, from, value)
        {
        }
    }
}
