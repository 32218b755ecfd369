/// <summary>
/// Keeps the running effects, answers whether any is still busy or tied to a given target position
/// or originator, and discards finished or all effects. IsBusy doubles as the cleanup step: each
/// call drops and discards every effect that reports not busy, so polling it is what keeps the list
/// short.
/// </summary>
public class EffectList {
	
	private		FlexList	effects;
	private		FlexList	toBeRemoved;
	
	public EffectList() {
		effects = new FlexList();
		toBeRemoved = new FlexList();
	}
	
	public bool IsBusy() {
		bool retVal = false;
		FlexList list = effects;
		int cnt = list.Count;
		for(int i1=0;i1<cnt;i1++) {
			Effect eff = (Effect) list[i1];
			if(eff.IsBusy()) {
				retVal = true;
			} else {
				// Finished effects are only collected here and removed after the scan, so the list
				// is not changed while it is being indexed.
				toBeRemoved.Add(eff);
			}
		}
		if(toBeRemoved.Count > 0) {
			for(int i1=0;i1<toBeRemoved.Count;i1++) {
				Effect eff = (Effect) toBeRemoved[i1];
				effects.Remove(eff);
				eff.Discard();
			}
		    toBeRemoved.Clear();
		}
		return retVal;
	}
	
	public bool ExistsActiveEffectForTarget(Coord target) {
		FlexList list = effects;
		int cnt = list.Count;
		for(int i1=0;i1<cnt;i1++) {
			Effect eff = (Effect) list[i1];
			if(eff.GetTargetPos() != null && eff.GetTargetPos().Equals(target)) {
				return true;
			}
		}
		return false;
	}
	
	public bool ExistsActiveEffectFromOriginator(Char originator) {
		FlexList list = effects;
		int cnt = list.Count;
		for(int i1=0;i1<cnt;i1++) {
			Effect eff = (Effect) list[i1];
			if(eff.GetOriginator() != null && eff.GetOriginator().Equals(originator)) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Discards every effect, busy or not.
	/// </summary>
	public void Purge() {
		FlexList list = effects;
		int cnt = list.Count;
		for(int i1=0;i1<cnt;i1++) {
			Effect eff = (Effect) list[i1];
			toBeRemoved.Add(eff);
		}
		if(toBeRemoved.Count > 0) {
			for(int i1=0;i1<toBeRemoved.Count;i1++) {
				Effect eff = (Effect) toBeRemoved[i1];
				effects.Remove(eff);
				eff.Discard();
			}
		    toBeRemoved.Clear();
		}
		
	}
	
	public void Add(Effect effect) {
		effects.Add(effect);
	}
	
	public Effect Get(int index) {
		return (Effect) effects[index];
	}
}	
