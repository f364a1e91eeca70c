using System;

namespace WOK.Models
{
    /// <summary>
    /// A model that ModelsInitializer starts: it reports once, through one of the two callbacks.
    /// </summary>
    public interface IModel
    {
        void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed);
    }
}
