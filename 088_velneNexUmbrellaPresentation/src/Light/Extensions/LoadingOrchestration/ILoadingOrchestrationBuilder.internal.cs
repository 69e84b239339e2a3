/*
 * Internal setup behind the orchestration builder: handlers to run on an orchestrator, the factory
 * that makes one, and three switches for which loading stages take part.
 */
namespace velneNex.Umbrella.Presentation.Light.Extensions.LoadingOrchestration
{
    using System;
    using System.Collections.Generic;

    internal interface ILoadingOrchestrationBuilderInternal : ILoadingOrchestrationBuilder
    {
        IList<Action<ILoadingOrchestrator>> OrchestratorHandlers { get; set; }

        ILoadingOrchestratorFactory FactoryInstance { get; set; }

        bool ViewModelCreationOrchestrationEnabled { get; set; }

        bool DataBindingOrchestrationEnabled { get; set; }

        bool AsyncValueViewModelOrchestrationEnabled { get; set; }
    }
}
