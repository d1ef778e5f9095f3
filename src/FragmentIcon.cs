/// <summary>
/// Icon for a hero fragment. Initialize blanks the texture when the hero id changes and requests
/// the fragment texture for positive ids. LoadResume repeats that request for the stored id.
/// </summary>
public class FragmentIcon : PartyBaseIcon
{
	private int _heroId = -1;

	public void Initialize(int id)
	{
		SetInfo(id);
	}

	public void LoadResume()
	{
		if (_heroId > 0)
		{
			RequestLoadTexture(_heroId, IconType.Fragment);
		}
	}

	private void SetInfo(int id)
	{
		StopCoroutines();
		if (_heroId != id)
		{
			_heroId = id;
			PartyTextureUtil.Default(_iconTexture, TextureManager.GetBlankIconTex(), null);
		}
		if (id > 0)
		{
			RequestLoadTexture(id, IconType.Fragment);
		}
	}
}
