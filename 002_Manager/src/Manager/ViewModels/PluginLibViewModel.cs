/*
 * Wraps a PluginLibrary entity for editing. FromSource copies the entity's fields in, and ToSource
 * builds a new entity from the current values. IsChecked reads and writes IsEnabled, so a checkbox
 * list toggles enablement.
 */
using System.ComponentModel.Composition;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class PluginLibViewModel : ViewModel, ISourceConverter<PluginLibrary>, ICheckable
	{
		private int id;
		private string fileName;
		private bool isEnabled = true;
		/// <summary>
		/// A new library defaults to enabled in all four scopes: Client, Host, Scanner and Server.
		/// </summary>
		private ModuleScopes scope = ModuleScopes.Client | ModuleScopes.Host | ModuleScopes.Scanner | ModuleScopes.Server;

		[ImportingConstructor]
		public PluginLibViewModel()
		{

		}

		[Import]
		private EnvironmentViewModel Environment { get; set; }

		[Import]
		public Services.LocalizationService LocalizationService { get; protected set; }



		public int Id
		{
			get => id;
			set => SetProperty(ref id, value);
		}
		public ModuleScopes Scope
		{
			get => scope;
			set => SetProperty(ref scope, value);
		}
		public bool IsEnabled
		{
			get => isEnabled;
			set => SetProperty(ref isEnabled, value);
		}
		public string FileName
		{
			get => fileName;
			// The private setter means FileName is set only through FromSource.
			private set => SetProperty(ref fileName, value);
		}
		/// <summary>
		/// Alias of IsEnabled, kept out of modification tracking by its attribute, so a change is
		/// recorded once, under IsEnabled.
		/// </summary>
		[IgnorePropertyModification]
		public bool IsChecked
		{
			get => IsEnabled;
			set => IsEnabled = value;
		}

		public PluginLibrary ToSource() => new PluginLibrary()
		{
			Id = Id,
			FileName = FileName,
			Scope = Scope,
			IsEnabled = IsEnabled
		};
		public void FromSource(PluginLibrary source)
		{
			if (source is null)
				throw new System.ArgumentNullException(nameof(source));

			Id = source.Id;
			FileName = source.FileName;
			IsEnabled = source.IsEnabled;
			Scope = source.Scope;
		}
	}
}
