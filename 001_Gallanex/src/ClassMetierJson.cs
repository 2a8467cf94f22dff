/*
 * Maps JSON records describing data files into Correspondance objects, read as a list through
 * Correspondances. Two write-only properties turn raw JSON values into typed ones: an integer flag
 * sets PerimetreSPDS and a text field sets the Champ enum. Validity dates go through
 * JsonDateTimeConverter when read and when written.
 */
using Quatevia.ePMSI.ePmsiInfo;
using ePmsiInfo = Quatevia.ePMSI.ePmsiInfo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

namespace Gallanex
{
    public class Correspondance
    {
        [JsonProperty(PropertyName = "nom")]
        public string Nom { get; set; }

        [JsonProperty(PropertyName = "libelle")]
        public string Libelle { get; set; }

        public string Url { get; set; }

        [JsonProperty(PropertyName = "typefichier")]
        public string Code { get; set; }

        [JsonProperty(PropertyName = "dureemaxiconservation")]
        public int DureeMaxiConservation { get; set; }

        [JsonProperty(PropertyName = "periode")]
        public int Periode { get; set; }

        [JsonProperty(PropertyName = "anneedonnees")]
        public int Annee { get; set; }

        /// <summary>
        /// Write-only: only 1 sets PerimetreSPDS true, while 0, 2 or any other number give false.
        /// If the key is absent, PerimetreSPDS keeps its default of false.
        /// </summary>
        [JsonProperty(PropertyName = "perimetreSPDS")]
        public int PerimetreSPDSimple
        {
            set
            {
                if (value == 1) 
                    PerimetreSPDS = true;
                else
                    PerimetreSPDS = false;
            
            }
        }

        public bool PerimetreSPDS { get; set; }


        [JsonProperty(PropertyName = "champ")]
        public string champSimple
        {
            set
            {
               // Champ is reset to the enum default first, so a value matching no test (for
               // example "ssr") leaves the default and not an earlier value. The tests compare
               // after ToLower, so "MCO" also matches, and both "amcs" and "mcs" give AMC.
               Champ = default(ePmsiInfo.EnumParamEpmsi.ChampPMSI);
                if (value.ToLower() == "mco" ) Champ = ePmsiInfo.EnumParamEpmsi.ChampPMSI.MCO;
                if (value.ToLower() == "amcs") Champ = ePmsiInfo.EnumParamEpmsi.ChampPMSI.AMC;
                if (value.ToLower() == "mcs") Champ = ePmsiInfo.EnumParamEpmsi.ChampPMSI.AMC;
                if (value.ToLower() == "ace") Champ = ePmsiInfo.EnumParamEpmsi.ChampPMSI.ACE;
                if (value.ToLower() == "had") Champ = ePmsiInfo.EnumParamEpmsi.ChampPMSI.HAD;
                if (value.ToLower() == "mcs") Champ = ePmsiInfo.EnumParamEpmsi.ChampPMSI.AMC;
            }
        }

        public ePmsiInfo.EnumParamEpmsi.ChampPMSI Champ { get; set; }

    [JsonProperty(PropertyName = "dateDebut"), JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime dateDebutValidite { get; set; }


        [JsonProperty(PropertyName = "dateFin"), JsonConverter(typeof(JsonDateTimeConverter))]
        public DateTime dateFinValidite { get; set; }


        [JsonProperty(PropertyName = "anneecampagne")]
        public int AnneeCampagne { get; set; }


    }


    public class Correspondances
    {
        /// <summary>
        /// A public field, which Newtonsoft fills like a property, receiving the top-level
        /// "correspondances" array.
        /// </summary>
        public List<Correspondance> correspondances;

    }

    public class JsonDateTimeConverter : DateTimeConverterBase
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Parses the token's text with DateTime.Parse, so the formats it accepts follow the
            // current culture.
            return DateTime.Parse(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes to the second with no time zone or offset, for example 2021-03-01T00:00:00.
            writer.WriteValue(((DateTime)value).ToString(@"yyyy-MM-ddTHH:mm:ss"));
        }
    }

}
