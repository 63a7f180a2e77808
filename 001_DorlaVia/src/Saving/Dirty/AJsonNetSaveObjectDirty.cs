/*
 * Base for dirty-tracked save objects that Json.NET serializes with opt-in members only.
 */
using Newtonsoft.Json;

namespace DorlaVia.Saving.Dirty
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class AJsonNetSaveObjectDirty : ASaveObjectDirty
    {
        public override DirtyFlag DirtyFlag { get; protected set; }
    }
}
