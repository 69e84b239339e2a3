/*
 * Collects actions registered against a view model and runs them in the order they were added when
 * BuildDependencies is called. It also carries the owning view model, a name and a property store
 * for configuration to set before building.
 */
using velneNex.Umbrella.Threading;
using System;
using System.Collections.Generic;
namespace velneNex.Umbrella.Presentation.Light
{
	internal class ViewModelBuilder : IViewModelBuilder
	{
		//
		// Fields
		//
		private List<Action> _buildActions = new List<Action>();

		//
		// Constructors
		//
		public ViewModelBuilder(ViewModelBase owner)
		{
			Owner = owner;
		}

		//
		// Properties
		//
		public ViewModelBase Owner
		{
			get;
			private set;
		}
		public string Name
		{
			get;
			set;
		}
		public ISynchronizable<IDictionary<string, object>> PropertyStore
		{
			get;
			set;
		}

		//
		// Methods
		//
		internal void BuildDependencies()
		{
			// Runs each action in turn on the calling thread; if one throws, the actions after it
			// do not run.
			_buildActions.ForEach(delegate(Action a)
			{
				a.Invoke();
			});
		}
		public void RegisterBuildDependency(Action action)
		{
			_buildActions.Add(action);
		}
	}
}
