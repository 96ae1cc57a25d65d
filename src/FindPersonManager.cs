/*
 * Debounces name searches over a sorted person list: each SearchAsync cancels the search before it
 * by swapping the shared token source, waits 500 ms, then finds the first matching index on a
 * thread-pool task and passes it to the UI interface. A search cancelled at any point returns -1
 * without calling SearchResult. BeginSearch is raised once per run of overlapping searches through
 * _isProcessing, and EndSearch comes from the search that finishes uncancelled or from Cancel.
 */
using System.Threading;
using System.Threading.Tasks;
using FTM.Data;
using FTM.Data.Sort;
using MyFamily.Shared.Interfaces;



namespace FTM.Shared.Controls
{
  public sealed class FindPersonManager
  {

    private ISearchUIInterface _iSearchUIInterface;
    /// <summary>
    /// True from the first BeginSearch until the next EndSearch.
    /// </summary>
    private bool _isProcessing = false;
    /// <summary>
    /// CancelToken replaces this, so each search captures its token before awaiting.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    /// <summary>
    /// A call followed within 500 ms by another never reaches the provider.
    /// </summary>
    private readonly int kWaitingMilliSeconds = 500;


    public FindPersonManager(ISearchUIInterface iSearchUIInterface)
    {
      this._iSearchUIInterface = iSearchUIInterface;
    }

    public void Cancel()
    {
      CancelToken();
      // The cancelled search stays silent, so the end is reported here.
      UpdateProcess(true);
    }

    public async Task<int> SearchAsync(IFtmPersonSortedList provider, string personName, bool isUseReversedName = true)
    {
      CancelToken();
      var token = _cancellationTokenSource.Token;
      UpdateProcess(false);

      int foundIndex = -1;
      try
      {
        // If a newer call or Cancel cancels this search, -1 is returned. Its end is reported by
        // Cancel, or by the newer search, which is still under way.
        await Task.Delay(kWaitingMilliSeconds, token);
        token.ThrowIfCancellationRequested();

        foundIndex = await WaitSearchComplete(provider, personName, isUseReversedName);
      }
      catch { if (!token.IsCancellationRequested) UpdateProcess(true); }

      return foundIndex;
    }

    async Task<int> WaitSearchComplete(IFtmPersonSortedList provider, string personName, bool isUseReversedName) {
      // This search's own token: by the time the result arrives, a newer call may have replaced the
      // source.
      var token = _cancellationTokenSource.Token;
      try {
        var foundPersonIndex = await RunSearchTask(personName, provider, isUseReversedName);
                  
        token.ThrowIfCancellationRequested();
        _iSearchUIInterface.SearchResult(foundPersonIndex); 
        return foundPersonIndex;
      } 
      finally {
        if (!token.IsCancellationRequested)
          UpdateProcess(true);
      }
    }


    Task<int> RunSearchTask(string personName, IFtmPersonSortedList provider, bool isUseReversedName)
    {
      // The token only stops the task from starting; a running lookup completes and
      // WaitSearchComplete drops its result.
      return Task.Run(()=> {
        if (provider != null && !((IFtmSortedList<IPerson>)provider).IsDisposed) {
          return provider.FindFirstIndexAmongName(personName, isUseReversedName);
        }
        return -1;
      }, _cancellationTokenSource.Token);
    }


    void UpdateProcess(bool finish)
    {
      if (finish)
      {
        _isProcessing = false;
        _iSearchUIInterface.EndSearch();
        return;
      }

      if (this._isProcessing == false) // reset UI once
      {
        this._isProcessing = true;
        _iSearchUIInterface.BeginSearch();
      }
    }

    void CancelToken()
    {
      _cancellationTokenSource.Cancel();
      _cancellationTokenSource = new CancellationTokenSource();
    }
  }
}
