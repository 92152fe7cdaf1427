/*
 * Supplies TextMate grammars and themes by wrapping a built-in RegistryOptions. Requests for the
 * GLSL scope are answered from a grammar file bundled as an Avalonia asset, and every other call
 * is passed straight to the wrapped registry, so the theme chosen at construction governs all
 * theme lookups.
 */
using Avalonia.Platform;
using System;
using System.Collections.Generic;
using System.IO;
using TextMateSharp.Grammars;
using TextMateSharp.Internal.Grammars.Reader;
using TextMateSharp.Internal.Types;
using TextMateSharp.Registry;
using TextMateSharp.Themes;

namespace AlbeDor.ShaderEditor.Views.AvaloniaEdit
{
    public class GlslRegistryOptions : IRegistryOptions
    {
        /// <summary>
        /// Compared against the lowercased scope name, so it must stay all lowercase or no scope
        /// could ever match it.
        /// </summary>
        public const string GlslPrefix = "source.glsl";
        private readonly RegistryOptions _registryOptions;
        private readonly Uri _glslGrammarsUri = new Uri("avares://AlbeDor.ShaderEditor/Assets/TextMate/Grammars/glsl/syntaxes/glsl.tmLanguage.json");
        public GlslRegistryOptions(ThemeName themeName)
        {
            _registryOptions = new RegistryOptions(themeName);
        }
        public IRawGrammar? GetGrammar(string scopeName)
        {
            // ToLower makes the match case-insensitive, so "Source.GLSL" also takes this branch; a
            // null scopeName throws here.
            if (scopeName.ToLower().Equals(GlslPrefix))
            {
                Stream? grammarStream = OpenGlslGrammarStream();

                if (grammarStream == null)
                {
                    // A missing asset yields null instead of falling back to the wrapped registry.
                    return default;
                }

                // The asset stream and its reader are both disposed as soon as ReadGrammarSync
                // returns.
                using (grammarStream)
                {
                    using (StreamReader reader = new StreamReader(grammarStream))
                    {
                        return GrammarReader.ReadGrammarSync(reader);
                    }
                }
            }
            else
            {
                return _registryOptions.GetGrammar(scopeName);
            }
        }

        private Stream? OpenGlslGrammarStream()
        {
            // Checking Exists first turns a missing asset into a null return instead of reaching
            // Open.
            if (AssetLoader.Exists(this._glslGrammarsUri)) {
                return AssetLoader.Open(this._glslGrammarsUri);
            }
            return default;
        }

        public ICollection<string> GetInjections(string scopeName)
        {
            return _registryOptions.GetInjections(scopeName);
        }

        public IRawTheme GetTheme(string scopeName)
        {
            return _registryOptions.GetTheme(scopeName);
        }

        public IRawTheme GetDefaultTheme()
        {
            return _registryOptions.GetDefaultTheme();
        }

        public Language? GetLanguageByExtension(string extension)
        {
            return _registryOptions.GetLanguageByExtension(extension);
        }

        public string? GetScopeByLanguageId(string languageId)
        {
            return _registryOptions.GetScopeByLanguageId(languageId);
        }
    }
}
