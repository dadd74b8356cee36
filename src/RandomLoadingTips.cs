/*
 * Shows a rotating line of text, taken from a per-language table keyed by the current language
 * code. Update counts down in scaled frame time. Whenever the countdown reaches zero, RandomText
 * picks the next line, hands it to a TextAddStringCycleEffect if one is assigned or else to a
 * Text, and restarts the countdown at timeLength. Because the index is static, the first pick is
 * random and every later pick, in any instance, steps to the next line in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomLoadingTips : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and kept across them. It is -1 until the first pick and afterwards
    /// holds the index of the last line shown, so a new instance carries on the sequence instead of
    /// drawing at random again.
    /// </summary>
    static int _currIndex = -1;
    /// <summary>
    /// Seconds each line stays before the next one. Being static, a change affects every instance
    /// from its next pick on.
    /// </summary>
    public static float timeLength = 2f;

    /// <summary>
    /// Maps a language code to its lines; each of the thirteen codes lists ten. RandomText indexes
    /// this with the current code, so that code must be present, since a missing key makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string[]> randomLangKeys = new Dictionary<string, string[]>
    {
        {
            "en", new[]
            {
                "Adjusting Thermostat",
                "Dusting Books",
                "Unpacking Boxes",
                "Straightening Pictures",
                "Polishing Silver",
                "Sweeping Floor",
                "Fluffing Pillows",
                "Watering Plants",
                "Making the Bed",
                "Arranging Furniture"
            }
        },
        {
            "fr", new[]
            {
                "Réglage du thermostat",
                "Dépoussiérage des livres",
                "Déballage des cartons",
                "Réajustement des tableaux",
                "Polissage de l'argenterie",
                "Balayage du sol",
                "Ajustement des coussins",
                "Arrosage des plantes",
                "Rangement du lit",
                "Disposition des meubles"
            }
        },
        {
            "es", new[]
            {
                "Ajustando el termostato",
                "Quitando el polvo a los libros",
                "Vaciando cajas de mudanza",
                "Poniendo los cuadros rectos",
                "Puliendo la plata",
                "Barriendo el suelo",
                "Ahuecando los cojines",
                "Regando las plantas",
                "Haciendo la cama",
                "Organizando los muebles"
            }
        },
        {
            "ja", new[]
            {
                "サーモスタットの調整",
                "ダスティングブックス",
                "箱を開ける",
                "絵を正す",
                "銀を磨く",
                "床を掃除する",
                "ふわふわの枕",
                "植物に水を撒く",
                "ベッドメイキングする",
                "家具のアレンジ"
            }
        },
        {
            "ko", new[]
            {
                "온도를 조절중입니다",
                "책의 먼지를 터는 중입니다",
                "박스를 열고 있어요",
                "그림들을 똑바로 걸고 있어요",
                "은식기를 닦고 있어요",
                "바닥을 닦고 있어요",
                "베개를 털고 있어요",
                "화분에 물을 주고 있어요",
                "침대를 정리 중이에요",
                "가구를 옮기고 있어요"
            }
        },
        {
            "pt", new[]
            {
                "Ajustando termostato",
                "Tirando pó dos livros",
                "Desempacotando",
                "Endireitando os quadros",
                "Polindo a prata",
                "Varrendo o chão",
                "Afofando as almofadas",
                "Regando as plantas",
                "Fazendo a cama",
                "Arranjando os móveis"
            }
        },
        {
            "ru", new[]
            {
                "Настраиваем термостат",
                "Чистим книги от пыли",
                "Распаковываем вещи",
                "Поправляем картины",
                "Полируем серебро",
                "Моем полы",
                "Взбиваем подушки",
                "Поливаем цветы",
                "Заправляем кровать",
                "Расставляем мебель"
            }
        },
        {
            "de", new[]
            {
                "Thermostat wird eingestellt",
                "Bücher werden entstaubt",
                "Kisten werden ausgepackt",
                "Gemälde werden geradegerückt",
                "Silberbesteck wird poliert",
                "Böden werden gewienert",
                "Kissen werden ausgeklopft",
                "Topfpflanzen werden gegossen",
                "Betten werden gemacht",
                "Möbel werden zurechtgerückt"
            }
        },
        {
            "it", new[]
            {
                "Regolazione del termostato",
                "Spolveratura dei libri",
                "Apertura delle scatole",
                "Raddrizzamento dei quadri",
                "Lucidatura delle posate",
                "Pulizia dei pavimenti",
                "Sprimacciatura dei cuscini",
                "Innaffiatura delle piante",
                "Cambio delle lenzuola",
                "Riordino dei mobili"
            }
        },
        {
            "zh", new[]
            {
                "調整恆溫器中",
                "拂去書上的灰塵中",
                "打開盒子中",
                "整理圖片中",
                "擦亮銀器中",
                "清掃地板中",
                "正在讓枕頭蓬鬆一點",
                "幫植物澆水中",
                "整理床鋪中",
                "佈置傢俱中"
            }
        },
        {
            "ar", new[]
            {
                "ضبط منظم الحرارة",
                "إزالة الأتربة عن الكتب",
                "تفريغ صناديق",
                "عرض الصور",
                "فضة لامعة",
                "كنس الأرض",
                "وسائد منتفخة",
                "سقي النباتات",
                "ترتيب السرير",
                "ترتيب الأثاث"
            }
        },
        {
            "tr", new[]
            {
                "Termostatı Ayarlama",
                "Kitapların Tozunu Alma",
                "Kutuları Açma",
                "Resimleri Düzleştirme",
                "Gümüş Cilalama",
                "Yerleri Süpürme",
                "Yastıkları Kabartma",
                "Bitkileri Sulama",
                "Yatağı Toplama",
                "Mobilya Düzenleme"
            }
        },
        {
            "cn", new[]
            {
                "调整屋内温度",
                "擦拭书架灰尘",
                "打开窗户",
                "整理墙上相框",
                "正在擦拭碗碟",
                "正在打扫房间",
                "拍拍枕头",
                "帮植物浇水",
                "正在整理床铺",
                "正在布置家具"
            }
        }
    };

    /// <summary>
    /// Preferred target for the chosen line; the plain Text below is used only when this is not
    /// assigned.
    /// </summary>
    [SerializeField]
    TextAddStringCycleEffect _cycleEffect;

    [SerializeField]
    Text _text;

    /// <summary>
    /// Starts below zero so that the first Update picks a line at once instead of waiting
    /// timeLength.
    /// </summary>
    float _timeLeft = -1;

    /// <summary>
    /// Picks the next line for the current language, shows it, and restarts the countdown.
    /// </summary>
    void RandomText()
    {
        string lang = LangConfig.Current.CurLangCode;
        if (_currIndex < 0)
        {
            // Random.Range with ints excludes the upper bound, so a ten-line list yields 0 to 9.
            _currIndex = Random.Range(0, randomLangKeys[lang].Length);
        }
        else
        {
            // Steps forward and wraps, so index 9 of ten lines becomes 0. Every list has the same
            // length, so the index stays valid after a language change.
            _currIndex = (_currIndex + 1) % (randomLangKeys[lang].Length);
        }

        string text = randomLangKeys[lang][_currIndex];
        // With neither target assigned, the line is dropped, but the countdown still restarts.
        if (_cycleEffect != null)
        {
            _cycleEffect.SetBaseText(text);
        }
        else if (_text != null)
        {
            _text.text = text;
        }

        _timeLeft = timeLength;
    }

    void Update()
    {
        // Uses scaled Time.deltaTime, so a time scale of zero holds the current line.
        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0)
        {
            RandomText();
        }
    }
}
