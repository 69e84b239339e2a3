/*
 * Asynchronously saves or replaces the image held by an editing context.
 */
using System.Threading.Tasks;

namespace Nokia.CreativeStudio.Model.Contracts
{
  public interface ISavingService
    {        
      Task SaveImageAsync(IEditingContext context);
      
      Task ReplaceImageAsync(IEditingContext context);
    }
}
