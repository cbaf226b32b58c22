/*
 * An asset that ties a language to a TextMeshPro font asset and its materials, exposed read-only.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Reigns/Font Data/New Font")]
public class FontData : ScriptableObject
{
	[SerializeField]
	private string m_LanguageID;

	/// <summary>
	/// FormerlySerializedAs lets Unity also load data stored under 'language' into this field, and
	/// likewise 'font' and 'materials' below.
	/// </summary>
	[FormerlySerializedAs("language")]
	[SerializeField]
	private SupportedLanguages m_Language;

	[FormerlySerializedAs("font")]
	[SerializeField]
	private TMP_FontAsset m_Font;

	[FormerlySerializedAs("materials")]
	[SerializeField]
	private Material[] m_Materials;

	public string LanguageID => m_LanguageID;

	public SupportedLanguages Language => m_Language;

	public TMP_FontAsset Font => m_Font;

	public Material[] Materials => m_Materials;
}
