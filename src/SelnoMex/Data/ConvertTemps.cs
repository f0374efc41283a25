/*
 * Turns logged ESC and motor temperature readings, taken as Celsius, into the display unit, and
 * squeezes readings above 100 °F with a piecewise formula before any conversion back to Celsius.
 * The list methods convert a whole ArrayList and also update the shared maxValue field. The
 * datapoint methods apply the same formulas to one reading and leave maxValue alone. ESC readings
 * halve the 100 to 200 °F span and drop 50 above it, while motor readings divide that span by
 * 1.428 and drop 30. Every method picks its band from the Fahrenheit value, even when the result
 * is in Celsius.
 */
using System.IO.Ports;
using System.Collections;
using USBExpress;
namespace SelnoMex.Data
{
    class ConvertTemps
    {
        //global variable for max temps
        public double maxValue = 0;

        /// <summary>
        /// Returns the highest value the list conversions have put in their lists, in the unit
        /// those calls recorded.
        /// </summary>
        public double getMaxValue()
        {
            return maxValue;
        }
        //convert the esc temperatures if necessary
        public ArrayList convertEscTemps(ArrayList _escTemp, bool escTempMetric)
        {
            // Builds a new list and leaves _escTemp untouched. Each element is unboxed as double,
            // so an element of another type, such as a boxed int, throws inside the loop. The
            // catch then returns the original list, and maxValue may already have been changed by
            // earlier elements.
            try{
             ArrayList convertedTemps = new ArrayList();

             //if the readout is set to F then convert from C -> F
             if (!escTempMetric)
             {
                 // escTempMetric false means the output is in Fahrenheit.
                 foreach (double value in _escTemp)
                 {       
                     double convert;
                     double convert2;
                     double convert3;
                     //the convert multiply the value by 1.8 which converts C to D F respectively
                     //the second convert adds 32 to account for the correct F value since C to F is a bit different
                     //than just 0 C = 0 F it needs to add for 32F
                     convert = 1.8 * (value) +32; 
                     // Up to 100 °F the plain conversion is kept, 100 to 200 °F is compressed, and
                     // 200 °F and above is shifted down by 50. The bands meet without jumps: at
                     // 100 both formulas give 100, and at 200 both give 150.
                     if(convert <= 100)
                     {
                         convertedTemps.Add(convert); 
                         //set the max size it will hover around 172 - 177 for the esc however
                         //yes it does hit 212 but the gap is so spaced out you will never see it and
                         //the process runs so fast that it seems to only hit 172 -177 max.
                         if (convert > maxValue)
                         {
                             maxValue = convert;
                         }                    
                     }
                     //the up and down doesn't perform nearly as well since it keeps changing a lot of the values
                     //there are at least 10 values which indicate temperture between 100 and 212. this is the problem area.
                     // where it talks about 12 to 15 on the esc tool, which is referring to 112
                     else if(convert < 200){
                         // Worked example: 50 °C gives 122 °F; 122 - 100 = 22, halved to 11, plus
                         // 100 gives 111 °F in the list.
                         convert2 = convert - 100;
                         convert3 = convert2 / 2;    
                         convert3 += 100;
                         convertedTemps.Add(convert3);
                         if (convert3 > maxValue)
                         {
                             maxValue = convert3;
                         }
                     }
                     else
                     {
                         // Example: 100 °C gives 212 °F, which is stored as 162 °F.
                         convert3 = convert - 50;
                         convertedTemps.Add(convert3); 
                         if (convert3 > maxValue)
                         {
                             maxValue = convert3;
                         }
                     }

                 }     
                }
             else {
                     // The band is still picked from the Fahrenheit value, so the boundaries sit
                     // at 100 °F (about 37.8 °C) and 200 °F (about 93.3 °C).
                     foreach (double value in _escTemp)
                     {

                         double convert = 1.8 * (value) + 32;
                         if (convert <= 100)
                         {
                             // Below the first boundary the original Celsius reading is stored as
                             // is, with no round trip through Fahrenheit.
                             convertedTemps.Add(value);
                             //set the max size it will hover around 172 - 177 for the esc however
                             //yes it does hit 212 but the gap is so spaced out you will never see it and
                             //the process runs so fast that it seems to only hit 172 -177 max.
                             if (value > maxValue)
                             {
                                 maxValue = value;
                             }
                         }
                         //the up and down doesn't perform nearly as well since it keeps changing a lot of the values
                         //there are at least 10 values which indicate temperture between 100 and 212. this is the problem area.
                         // where it talks about 12 to 15 on the esc tool, which is referring to 112
                         else if (convert < 200)
                         {
                             double convert2 = convert - 100;
                             double convert3 = convert2 / 2;
                             convert3 += 100;
                             // Converts the compressed Fahrenheit value back with (F - 32) × 5/9.
                             // For 50 °C, 122 °F compresses to 111 °F, which gives 43.9 °C.
                             convert3 = (convert3 - 32) * (.5555555555555556);
                             convertedTemps.Add(convert3);
                             if (convert3 > maxValue)
                             {
                                 maxValue = convert3;
                             }
                         }
                         else
                         {
                             double convert3 = convert - 50;
                             // For 100 °C: 212 - 50 = 162 °F, then (162 - 32) × 5/9 = 72.2 °C.
                             convert3 = (convert3 - 32) * (.5555555555555556);
                             convertedTemps.Add(convert3);
                             if (convert3 > maxValue)
                             {
                                 maxValue = convert3;
                             }
                         }

                     }
             }                   
            return convertedTemps;
        }catch{
                // On failure the caller gets back the same list object it passed in.
                return _escTemp;
            }
        } //end of convert esc temps method  
        //convert the esc temperatures if necessary
        public double convertEscTempDatapoint(double val, bool escTempMetric)
        {
            // val2 starts as the input, so the reading comes back unchanged if no branch assigns
            // it. The bands and formulas match convertEscTemps, so a formula changed in one must
            // be changed in the other, or the same reading will show two values.
            double val2 = val;
            try
            {
                //if the readout is set to F then convert from C -> F
                if (!escTempMetric)
                {

                    double convert = 1.8 * (val) + 32;

                    if (convert <= 100)
                    {
                        val2 = convert;                      
                    }
                    //the up and down doesn't perform nearly as well since it keeps changing a lot of the values
                    //there are at least 10 values which indicate temperture between 100 and 212. this is the problem area.
                    // where it talks about 12 to 15 on the esc tool, which is referring to 112
                    else if (convert < 200)
                    {
                        // Same compression as the list version: 140 °F becomes 40 / 2 + 100 = 120
                        // °F.
                        double convert2 = convert - 100;

                        double convert3 = convert2 / 2;

                        convert3 += 100;

                        val2 = convert3;
                        
                    }
                    else
                    {
                        double convert3 = convert - 50;

                        val2 = convert3;

                    }                    
                }
                else
                {                  

                        double convert = 1.8 * (val) + 32;

                        if (convert <= 100)
                        {
                            val2 = val;
                        }
                        //the up and down doesn't perform nearly as well since it keeps changing a lot of the values
                        //there are at least 10 values which indicate temperture between 100 and 212. this is the problem area.
                        // where it talks about 12 to 15 on the esc tool, which is referring to 112
                        else if (convert < 200)
                        {
                            double convert2 = convert - 100;

                            double convert3 = convert2 / 2;

                            convert3 += 100;

                            // Example in Celsius: 80 °C is 176 °F, which compresses to 138 °F and
                            // returns as 58.9 °C.
                            convert3 = (convert3 - 32) * (.5555555555555556);

                            val2 = convert3;
                            
                        }
                        else
                        {
                            double convert3 = convert - 50;
                            convert3 = (convert3 - 32) * (.5555555555555556);
                            
                            val2 = convert3;
                            
                        }                 
                }
                return val2;
            }
            catch
            {
                return val2;
            }
        } //end of convert esc temps method  

        //convert the motor temperatures as necessary 
        public ArrayList convertMotorTemps(ArrayList _motorTemp, bool motorTempMetric)
        {
            // Same structure and error handling as convertEscTemps, sharing maxValue with it, but
            // with motor-specific compression.
            try{
            ArrayList convertedTemps = new ArrayList();


            //if the readout is set to F then convert from C -> F
            if (!motorTempMetric)
            {
                foreach (double value in _motorTemp)
                {
                    double convert;
                    double convert2;
                    double convert3;
                    convert = 1.8 * value + 32;

                    // For motor readings, the 100 to 200 °F span is divided by 1.428 instead of
                    // halved, and readings of 200 °F and up drop by 30 instead of 50. At 200 °F
                    // the middle band gives about 170.03 and the upper band gives 170, so the seam
                    // is nearly continuous.
                    if (convert <= 100)
                    {
                        convertedTemps.Add(convert);
                        if (convert > maxValue)
                        {
                            maxValue = convert;
                        }
                    }
                    else if (convert < 200)
                    {
                        // Example: 50 °C is 122 °F; 22 / 1.428 = 15.41, plus 100 gives 115.41 °F.
                        convert2 = convert - 100;
                        convert3 = convert2 / 1.428;
                        convert3 += +100;
                        convertedTemps.Add(convert3);
                        if (convert3 > maxValue)
                        {
                            maxValue = convert3;
                        }
                    }
                    else
                    {
                        // Example: 100 °C is 212 °F, which is stored as 182 °F.
                        convert3 = convert - 30;
                        convertedTemps.Add(convert3);
                        if (convert3 > maxValue)
                        {
                            maxValue = convert3;
                        }
                    }

                }
            }
            else
            {
                // Mirrors the ESC Celsius path: the band comes from the Fahrenheit value, and the
                // result is converted back with 5/9.
                foreach (double value in _motorTemp)
                {

                    double convert = 1.8 * value + 32;


                    if (convert <= 100)
                    {
                        convertedTemps.Add(value);
                        if (value > maxValue)
                        {
                            maxValue = value;
                        }
                    }
                    else if (convert < 200)
                    {
                        double convert2 = convert - 100;
                        double convert3 = convert2 / 1.428;
                        convert3 += +100;
                        // For 50 °C: 115.41 °F gives (115.41 - 32) × 5/9 = 46.3 °C.
                        convert3 = (convert3 - 32) * (.5555555555555556);
                        convertedTemps.Add(convert3);
                        if (convert3 > maxValue)
                        {
                            maxValue = convert3;
                        }
                    }
                    else
                    {
                        double convert3 = convert - 30;
                        // For 100 °C: 182 °F gives 83.3 °C.
                        convert3 = (convert3 - 32) * (.5555555555555556);
                        convertedTemps.Add(convert3);
                        if (convert3 > maxValue)
                        {
                            maxValue = convert3;
                        }
                    }

                }
            }
                return convertedTemps;
            }catch{
                // If an element fails to unbox as double, the untouched input list is returned.
                return _motorTemp;
            }
        } //end of convert motor method  
        //convert the motor temperatures as necessary 
        public double convertMotorTempDatapoint(double val, bool motorTempMetric)
        {
            // Single-reading twin of convertMotorTemps, with the same bands and constants.
            // maxValue is left alone, and the result is val unchanged if no branch assigns val2.
            double val2 = val;
            try
            {

                //if the readout is set to F then convert from C -> F
                if (!motorTempMetric)
                {

                    double convert = 1.8 * val + 32;

                    if (convert <= 100)
                    {
                        val2 = convert;
                       
                    }
                    else if (convert < 200)
                    {
                        double convert2 = convert - 100;
                        // Example: 150 °F compresses to 100 + 50 / 1.428 = 135.01 °F.
                        double convert3 = convert2 / 1.428;
                        convert3 += +100;
                        val2 = convert3;
                       
                    }
                    else
                    {
                        double convert3 = convert - 30;
                        val2 = convert3;

                    }                                    
                   
                }
                else
                {
                        double convert = 1.8 * val + 32;

                        if (convert <= 100)
                        {
                            val2 = val;
                        }
                        else if (convert < 200)
                        {
                            double convert2 = convert - 100;
                            double convert3 = convert2 / 1.428;
                            convert3 += +100;
                            // Example in Celsius: 70 °C is 158 °F, which compresses to 140.62 °F
                            // and returns as 60.3 °C.
                            convert3 = (convert3 - 32) * (.5555555555555556);
                            val2 = convert3;  
                        }
                        else
                        {
                            double convert3 = convert - 30;
                            convert3 = (convert3 - 32) * (.5555555555555556);
                            val2 = convert3;                           
                        }
                    
                }
                return val2;
            }
            catch
            {
                return val2;
            }
        } //end of convert motor method  
      


    }
}
