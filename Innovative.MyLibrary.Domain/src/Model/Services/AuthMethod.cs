using System;
using Innovative.MyLibrary.Domain.Model.ApiModel;

namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// A way to sign in at a library, with the prompts for the card number and the PIN. A method the
    /// server offers is available; an empty one is not. Its state lives in JsonModel, which is what
    /// the settings keep.
    /// </summary>
    public class AuthMethod
    {
        public AuthMethod() : this(new AuthMethodJsonModel())
        {
        }

        public AuthMethod(AuthMethodJsonModel jsonModel)
        {
            JsonModel = jsonModel;
        }

        /// <summary>
        /// The server's method name ("native", "ldap", …) picks the AuthMethodName of the same name,
        /// ignoring case; an unknown name keeps the default.
        /// </summary>
        public AuthMethod(AuthMethodApiModel apiModel) : this()
        {
            Enum.TryParse(apiModel.AuthMethod, true, out AuthMethodName name);
            JsonModel.AuthMethodName = name;
            JsonModel.IsMethodAvailable = true;
            JsonModel.PatronIdPrompt = apiModel.PatronIdPrompt;
            JsonModel.PatronSecretPrompt = apiModel.PatronSecretPrompt;
        }

        public AuthMethodJsonModel JsonModel { get; }

        public AuthMethodName AuthMethodName => JsonModel.AuthMethodName;

        public bool IsMethodAvailable => JsonModel.IsMethodAvailable;

        public string PatronIdPrompt
        {
            get => JsonModel.PatronIdPrompt;
            set => JsonModel.PatronIdPrompt = value;
        }

        public string PatronSecretPrompt
        {
            get => JsonModel.PatronSecretPrompt;
            set => JsonModel.PatronSecretPrompt = value;
        }
    }
}
