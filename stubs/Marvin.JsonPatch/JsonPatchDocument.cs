// Stand-in for Marvin.JsonPatch's JsonPatchDocument<T> (not served): builds the operations with Microsoft.AspNetCore.JsonPatch.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Marvin.JsonPatch.Operations;

namespace Marvin.JsonPatch
{
    public class JsonPatchDocument<TModel> where TModel : class
    {
        private readonly Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<TModel> document = new Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<TModel>();

        /// <summary>
        /// Each read builds a new copy, so edits to it are lost; in Marvin.JsonPatch they stick.
        /// </summary>
        public List<Operation<TModel>> Operations =>
            document.Operations.Select(o => new Operation<TModel>(o.op, o.path, o.from, o.value)).ToList();

        public JsonPatchDocument<TModel> Replace<TProp>(Expression<Func<TModel, TProp>> path, TProp value)
        {
            document.Replace(path, value);
            return this;
        }
    }
}
