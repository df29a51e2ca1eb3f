using System.Xml.Serialization;

namespace WifiCam
{
	// 언어코드 (지원언어 추가시 반드시 뒤에 추가할 것)
	/// <summary>
	/// 사용자가 선택한 언어를 의미하며 이 프로젝트에서는 지원되는 다국어 언어별로 다음과 같이 할당했다.
	/// </summary>
	public enum Language : int
	{
		Japanese = 0,			// 일본어
		SimplifiedChinese = 1,	// 중국어간체
		TraditionalChinese = 2,	// 중국어번체
		Spanish = 3,			// 스페인어
		French = 4,				// 프랑스어
		German = 5,				// 독일어
		English = 6,			// 영어
		Italian = 7,			// 이태리어
		Dutch = 8,				// 네델란드어
		Swedish = 9,			// 스웨덴어
		Russian = 10,			// 러시아어
		Polish = 11,			// 폴란드어
		Portuguese = 12,		// 포르투칼어
	}
}
